using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// An item of a list whose items are JObjects (a mail of the mailbox, a package of the payment
/// list): ShowItem fills the item's node when there are both, and a tap on the node ShowItem
/// names reports the item (ClickEvent, with the JObject) to the list's listeners.
/// </summary>
public abstract class JObjectItemDataLink : UIDataLink
{
    private JObject item;

    /// <summary>The event a tap reports, with the item.</summary>
    protected abstract string ClickEvent { get; }

    public override void OnDataChanged(object data)
    {
        item = data as JObject;
        UINode node = GetComponent<UINode>();
        if (node == null || item == null)
        {
            return;
        }
        UINode tapped = ShowItem(node, item);
        UIEventListener.Get(tapped.gameObject).onClick = OnClickItem;
    }

    /// <summary>Shows the item on its node; returns the node whose tap reports the item.</summary>
    protected abstract UINode ShowItem(UINode node, JObject item);

    private void OnClickItem(GameObject obj)
    {
        actions.Emit<JObject>(ClickEvent, item);
    }
}
