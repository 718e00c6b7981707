using FC.UI;

/// <summary>
/// A UIDataLinkFigure whose figure stands distance back from the node (a large model, such as a
/// guild boss, seen from further away).
/// </summary>
public class UIDataLinkFigureEx : UIDataLinkFigure
{
    public static UIDataLinkFigureEx Link(UINode node, string dsID, string path, float distance, float lift, float size, float height)
    {
        UIDataLinkFigureEx link = node.GetComponent<UIDataLinkFigureEx>();
        if (link == null)
        {
            link = node.gameObject.AddComponent<UIDataLinkFigureEx>();
        }
        link.distance_ = distance;
        link.Bind(node, dsID, path, lift, size, height);
        return link;
    }
}
