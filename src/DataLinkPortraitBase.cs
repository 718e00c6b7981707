using System;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Base of the card portraits (UIDataLinkPortrait, UIDataLinkPortraitAD and through them
/// View.EditPartyPortraitDataLink). SetPortrait shows a card, given as a DeckItemVO, a card id or a
/// JSON card, on a node: its art "ArtOTA/&lt;cardImageType&gt;/&lt;imgID&gt;" on the node "cardImage"
/// under it (or on the node itself), its name on "cardName" and its level on "cardLevel" when the
/// node has them. SetEventListener makes the card at a store path the parameter of the node's
/// UIEventListener, as the screens' handlers read it back, and reports taps; a portrait with a card
/// can be dragged (DataLinkCardBase).
/// </summary>
public class DataLinkPortraitBase : DataLinkCardBase
{
    /// <summary>Art folder of advertised cards (the summon and harvest banners).</summary>
    protected const string CardAD = "PortraitAD";

    /// <summary>Art folder of card portraits.</summary>
    private const string CardPortrait = "Portrait";

    /// <summary>The art folder the portrait comes from.</summary>
    public string cardImageType = CardPortrait;

    /// <summary>The card SetEventListener put on the node, or null.</summary>
    private DeckItemVO listenedCard_;

    /// <summary>
    /// Shows the card on node; without a card the art is emptyImage (empty: none) and the texts are
    /// cleared. suffix is added to the art path (a smaller cut of the same art).
    /// </summary>
    protected void SetPortrait(object card, UINode node, string emptyImage, string suffix)
    {
        if (node == null)
        {
            return;
        }
        DeckItemVO vo = ToCard(card);
        UINode image = node.GetUINode("cardImage") ?? node;
        image.SetData(vo != null ? "ArtOTA/" + cardImageType + "/" + (vo.imgID > 0 ? vo.imgID : vo.id) + suffix : emptyImage);

        UINode name = node.GetUINode("cardName");
        if (name != null)
        {
            name.SetData(vo != null && vo.id > 0 ? StringUtil.GetString("card.name." + vo.id) : string.Empty);
        }
        UINode level = node.GetUINode("cardLevel");
        if (level != null)
        {
            level.SetData(vo != null && vo.id > 0 ? vo.level.ToString() : string.Empty);
        }
    }

    /// <summary>
    /// Puts the card at path of the store on the node's UIEventListener (parameter: the DeckItemVO,
    /// null for none) and reports a tap on it as Event_OnClickCard.
    /// </summary>
    protected void SetEventListener(DataStore ds, string path)
    {
        listenedCard_ = ds != null ? ToCard(ds.GetValue(path)) : null;
        UIEventListener listener = UIEventListener.Get(gameObject);
        listener.parameter = listenedCard_;
        listener.onClick = OnClickCard;
    }

    /// <summary>Only a portrait that shows a card is dragged.</summary>
    protected override bool CanDragCard()
    {
        return listenedCard_ != null;
    }

    /// <summary>The card a value stands for: itself, a JSON card, or a card id looked up in the design data.</summary>
    private static DeckItemVO ToCard(object value)
    {
        DeckItemVO vo = value as DeckItemVO;
        if (vo != null || value == null)
        {
            return vo;
        }
        JObject json = value as JObject;
        if (json != null)
        {
            try
            {
                return FC.JSON.ParseObject<DeckItemVO>(json.ToString());
            }
            catch (Exception e)
            {
                FC.Debug.LogError("portrait: not a card " + json + " " + e.Message);
                return null;
            }
        }
        int id = DataStore.Convert<int>(value);
        if (id <= 0)
        {
            return null;
        }
        vo = GDSUtil.GetCard(id);
        if (vo == null)
        {
            vo = new DeckItemVO();
            vo.id = id;
        }
        return vo;
    }
}
