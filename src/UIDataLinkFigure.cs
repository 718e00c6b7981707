using UnityEngine;
using FC.DS;
using FC.UI;

/// <summary>
/// A card's 3-D figure shown in a UI node: the node hosts a BattleFigure on a child object
/// ("Figure3D"), lifted by lift, sized by size and height, showing the card at the store path
/// (or the one SetCardID names). As a list item (UICustomListLink) or on its own, a touch on the
/// node emits Event_OnClickCard (the node's GameObject) on actions, with the bound data as the
/// node's UIEventListener parameter unless the screen keeps its own there.
/// </summary>
public class UIDataLinkFigure : UIDataLink
{
    public const string Event_OnClickCard = "Event_OnClickCard";
    public const string FigureObjectName = "Figure3D";

    protected float lift_ = 0f;
    protected float size_ = 1f;
    protected float height_ = 1.5f;
    protected float distance_ = 0f;

    private BattleFigure figure_;
    private object parameter_;

    /// <summary>The figure the node hosts.</summary>
    public BattleFigure figure
    {
        get
        {
            if (figure_ == null)
            {
                Transform old = transform.Find(FigureObjectName);
                GameObject go = old != null ? old.gameObject : new GameObject(FigureObjectName);
                FC.Util.Parent(gameObject, go);
                figure_ = BattleFigure.Link(go, string.Empty, string.Empty, null, size_, height_, false, false);
            }
            return figure_;
        }
    }

    /// <summary>Shows that card, whatever the store holds.</summary>
    public void SetCardID(int id)
    {
        Show(id);
    }

    public override void OnDataChanged(object data)
    {
        Show(data);

        UIEventListener listener = UIEventListener.Get(gameObject);
        if (listener.parameter == null || listener.parameter == parameter_)
        {
            listener.parameter = data;
            parameter_ = data;
        }
    }

    private void Show(object card)
    {
        BattleFigure f = figure;
        f.gameObject.transform.localPosition = new Vector3(0f, lift_, -distance_);
        BattleFigure.Link(f.gameObject, string.Empty, string.Empty, null, size_, height_, false, false);
        f.OnDataChanged(card);
    }

    /// <summary>A touch on the node.</summary>
    private void OnClick()
    {
        if (figure_ != null && figure_.cardId >= 0)
        {
            actions.Emit<GameObject>(Event_OnClickCard, gameObject);
        }
    }

    public static UIDataLinkFigure Link(UINode node, string dsID, string path, float lift, float size, float height)
    {
        UIDataLinkFigure link = node.GetComponent<UIDataLinkFigure>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<UIDataLinkFigure>();
        }
        link.Bind(node, dsID, path, lift, size, height);
        return link;
    }

    /// <summary>Links the figure at the node's own scale.</summary>
    public static UIDataLinkFigure LinkScale(UINode node, string dsID, string path)
    {
        Vector2 scale = node.scaleSize;
        return Link(node, dsID, path, 0f, scale.x, scale.y);
    }

    protected void Bind(UINode node, string dsID, string path, float lift, float size, float height)
    {
        node_ = node;
        lift_ = lift;
        size_ = size;
        height_ = height;
        dataStoreID = dsID;
        dataPath = path;
        Sync();
    }
}
