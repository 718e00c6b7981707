using FC.DS;
using FC.UI;

/// <summary>
/// Shows the picture of the card at a store path (an object with "cardId" or "id", or a card
/// id) on a texture node: the node itself or the first texture under it gets the card's art
/// ("ArtOTA/Figure/" + its imgID); no card clears it.
/// </summary>
public class UIDataLinkPicture : UIDataLink
{
    private int cardId_ = -1;

    /// <summary>The card shown, -1 for none.</summary>
    public int cardId
    {
        get { return cardId_; }
    }

    public override void OnDataChanged(object data)
    {
        cardId_ = BattleFigure.CardIdOf(data);
        UITexture texture = Texture();
        if (texture == null)
        {
            return;
        }
        if (cardId_ < 0)
        {
            texture.SetOTAData(null);
        }
        else
        {
            texture.SetOTAData(BattleFigure.FigureArtPath + BattleFigure.ImgIdOf(data, cardId_), string.Empty);
        }
    }

    private UITexture Texture()
    {
        UINode node = node_ != null ? node_ : GetComponent<UINode>();
        if (node == null)
        {
            return null;
        }
        UITexture texture = node as UITexture;
        if (texture == null)
        {
            texture = node.GetComponentInChildren<UITexture>(true);
        }
        return texture;
    }

    public static UIDataLinkPicture Link(UINode node, string dsID, string path)
    {
        UIDataLinkPicture link = node.GetComponent<UIDataLinkPicture>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<UIDataLinkPicture>();
        }
        link.node_ = node;
        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }
}
