using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.UI;

/// <summary>
/// A 3-D card figure standing on a mount object (a battle slot, a lobby leader spot, a summon or
/// evolve mount point), bound to a store path that holds a card: a card object with "id" (or
/// "cardId", or a reward whose "extra" is the card), a card class such as DeckItemVO, or a card
/// id. The figure is a model made as the mount's child, scaled by size and mirrored for the
/// opposing side, with the card's art ("ArtOTA/Figure/" + its imgID); nothing is drawn, but the
/// card it shows, its tint, whether it is alive and its turning to the camera are kept. The link
/// sits on the mount itself, so linking the mount again shows another card on the same figure,
/// and other scripts on the mount (PositionChase) move it. A touch on the mount calls the click
/// callback with the bound data.
/// </summary>
public class BattleFigure : UIDataLink
{
    public const string ModelPath = "Art/Card/model/figure001";
    public const string FigureArtPath = "ArtOTA/Figure/";

    private Camera camera_;
    private float size_ = 1f;
    private float height_ = 1.5f;
    private bool faceCamera_ = true;
    private bool flip_;
    private FC.Action<object> onClick_;

    private GameObject model_;
    private Texture2D art_;
    private int cardId_ = -1;
    private int imgId_ = -1;
    private Color tint_ = Color.white;
    private bool alive_ = true;

    /// <summary>The figure's colour and alpha (the team fades it in and out).</summary>
    public Color tint
    {
        get { return tint_; }
        set { tint_ = value; }
    }

    /// <summary>False while the card is dead: its model is hidden.</summary>
    public bool alive
    {
        get { return alive_; }
    }

    /// <summary>The card shown, -1 for none.</summary>
    public int cardId
    {
        get { return cardId_; }
    }

    /// <summary>The art path of the card shown, empty for none.</summary>
    public string figurePath
    {
        get { return cardId_ < 0 ? string.Empty : FigureArtPath + imgId_; }
    }

    /// <summary>The card's art (a blank placeholder), null while no card is shown.</summary>
    public Texture2D art
    {
        get { return art_; }
    }

    /// <summary>The card's model under the mount, null while no card is shown.</summary>
    public GameObject model
    {
        get { return model_; }
    }

    /// <summary>The height above the mount where the figure's top is (effects sit there).</summary>
    public float height
    {
        get { return height_; }
    }

    public void SetAlive(bool alive)
    {
        alive_ = alive;
        if (model_ != null)
        {
            model_.SetActive(alive && cardId_ >= 0);
        }
    }

    public override void OnDataChanged(object data)
    {
        int id = CardIdOf(data);
        if (id < 0)
        {
            cardId_ = -1;
            imgId_ = -1;
            art_ = null;
            if (model_ != null)
            {
                model_.SetActive(false);
            }
            return;
        }

        if (model_ == null)
        {
            model_ = Assets.Load(ModelPath) as GameObject;
            if (model_ == null)
            {
                model_ = new GameObject("figure");
            }
            model_.name = "figure";
            Util.Parent(gameObject, model_);
        }
        Vector3 scale = Vector3.one * size_;
        if (flip_)
        {
            scale.x = -scale.x;
        }
        model_.transform.localScale = scale;

        if (id != cardId_)
        {
            cardId_ = id;
            imgId_ = ImgIdOf(data, id);
            art_ = Assets.Load<Texture2D>(figurePath);
        }
        model_.SetActive(alive_);
        FaceCamera();
    }

    private void LateUpdate()
    {
        FaceCamera();
    }

    /// <summary>Turns the model about its upright axis to the camera.</summary>
    private void FaceCamera()
    {
        if (!faceCamera_ || camera_ == null || model_ == null)
        {
            return;
        }
        Vector3 eye = camera_.transform.position;
        eye.y = model_.transform.position.y;
        if (eye != model_.transform.position)
        {
            model_.transform.LookAt(eye);
        }
    }

    /// <summary>A touch on the mount (UICamera's OnClick message).</summary>
    private void OnClick()
    {
        if (onClick_ != null && cardId_ >= 0 && alive_)
        {
            onClick_(dataObject);
        }
    }

    /// <summary>
    /// Puts the figure link on the mount (reusing the one there) and shows the card at path.
    /// size scales the model, height is where its top is; faceCamera turns it to cam, flip
    /// mirrors it (the opposing side); onClick hears touches with the bound data.
    /// </summary>
    public static BattleFigure Link(GameObject go, string dsID, string path, Camera cam, float size, float height,
        bool faceCamera = true, bool flip = false, FC.Action<object> onClick = null)
    {
        BattleFigure figure = go.GetComponent<BattleFigure>();
        if (figure == null)
        {
            figure = go.AddComponent<BattleFigure>();
        }
        figure.camera_ = cam;
        figure.size_ = size;
        figure.height_ = height;
        figure.faceCamera_ = faceCamera;
        figure.flip_ = flip;
        figure.onClick_ = onClick;
        figure.dataStoreID = dsID;
        figure.dataPath = path;
        figure.Sync();
        return figure;
    }

    /// <summary>
    /// The card id in a bound value: a number, or an object's "cardId", "id" or "extra" card
    /// (a card class is read through its JSON form); -1 when there is none.
    /// </summary>
    internal static int CardIdOf(object data)
    {
        if (data == null)
        {
            return -1;
        }
        JToken token = ToToken(data);
        JObject obj = token as JObject;
        if (obj == null)
        {
            int id = Util.ParseInt(token, -1);
            return id > 0 ? id : -1;
        }
        foreach (string key in new string[] { "cardId", "id" })
        {
            JToken value = obj[key];
            if (value != null && value.Type != JTokenType.Object)
            {
                int id = Util.ParseInt(value, -1);
                if (id > 0)
                {
                    return id;
                }
            }
        }
        if (obj["extra"] != null)
        {
            return CardIdOf(obj["extra"]);
        }
        return -1;
    }

    /// <summary>
    /// The art id of the card: the bound value's own "imgID" when it has one, else the design
    /// data's (store "gds", card.&lt;id&gt;.imgID), else the card id.
    /// </summary>
    internal static int ImgIdOf(object data, int cardId)
    {
        JObject obj = ToToken(data) as JObject;
        if (obj != null && obj["extra"] is JObject && obj["imgID"] == null)
        {
            obj = (JObject)obj["extra"];
        }
        if (obj != null)
        {
            int own = Util.ParseInt(obj["imgID"], 0);
            if (own > 0)
            {
                return own;
            }
        }
        DataStoreManager manager = Facade.Instance.dataStoreManager;
        DataStore gds = manager != null ? manager.GetDataStore("gds") : null;
        if (gds != null)
        {
            int design = Util.ParseInt(gds.GetValue("card." + cardId + ".imgID"), 0);
            if (design > 0)
            {
                return design;
            }
        }
        return cardId;
    }

    /// <summary>The value as JSON (a card class by its fields); null when it has no JSON form.</summary>
    private static JToken ToToken(object data)
    {
        if (data == null)
        {
            return null;
        }
        JToken token = data as JToken;
        if (token != null)
        {
            return token;
        }
        if (data is string || data.GetType().IsPrimitive)
        {
            return new JValue(data);
        }
        try
        {
            return JToken.FromObject(data);
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
