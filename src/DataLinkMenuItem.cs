/*
 * Binds one GameStateMenu.MenuDataItem to a menu entry's UI node by filling its sprite and text
 * children, setting the node effect from the disable flag, and turning on optional effect and
 * notify-ring children. Entries whose sprite is back, retreat or ok register with
 * EscapeResponseManager so Escape calls their OnClick, and OnDisable removes that registration. An
 * enabled item's click re-emits the item as an OnClick action.
 */
using FC.UI;
using UnityEngine;

public class DataLinkMenuItem : UIDataLink
{
    private UINode node_;
    private bool escapeResponse;

	public override void OnDataChanged (object data)
	{
		// node_ is looked up on the first data change and cached; if the object has no UINode,
		// every data change is ignored.
		if (node_ == null) {

            node_ = GetComponent<UINode>();
		}

		if (node_ == null) {
			return;
		}
        GameStateMenu.MenuDataItem menu = data as GameStateMenu.MenuDataItem;
        if (menu == null)
        {
            return;
        }

        var spriteNode = node_.GetUINode("Menu_Sprite");
        var descNode = node_.GetUINode("Menu_Desc");

        spriteNode.SetData(menu.spriteName);
        descNode.SetData(menu.text);

        // Effect is 1 for a disabled item and 0 otherwise; the same disable flag makes OnClick and
        // OnPress below do nothing.
        node_.effect = menu.disable ? 1 : 0;

        if (menu.effect)
        {
            var effectFx = node_.GetUINode("ID_Effect");
            effectFx.gameObject.SetActive(true);
        }
        if (null != menu)
        {
            // escapeResponse keeps a repeat data change from registering twice, and tells
            // OnDisable whether to unregister; OnDisable clears it, so the entry registers again
            // when the reused menu gives it data next time.
            if (menu.spriteName.Equals("back") || menu.spriteName.Equals("retreat") || menu.spriteName.Equals("ok"))
            {
                if (!escapeResponse)
                {
                    escapeResponse = true;
                    // Registered at priority 0, which RegisterResponse raises by the layer of the
                    // enclosing UIScreen; Escape then calls OnClick, which still does nothing for
                    // a disabled item.
                    EscapeResponseManager.RegisterResponse(this.gameObject, "OnClick");
                }
            }
            if (menu.nofityRing)
            {
                var notifyRingsNode = node_.GetUINode("notifyRings");
                if (null != notifyRingsNode)
                {
                    notifyRingsNode.gameObject.SetActive(true);
                }
            }
        }
	}

    public void OnClick()
    {
        var menu = dataObject as GameStateMenu.MenuDataItem;
        if (null != menu && !menu.disable)
        {
            actions.Emit<GameStateMenu.MenuDataItem>("OnClick", menu);
        }
    }

    public void OnPress(bool pressed)
    {
        var menu = dataObject as GameStateMenu.MenuDataItem;
        if (null == menu || menu.disable) return;
        if (pressed)
        {
            node_.scaleSize = new Vector2(1.1f, 1.1f);
        }
        else
        {
            node_.scaleSize = new Vector2(1.15f, 1.15f);
        }
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (escapeResponse)
        {
            EscapeResponseManager.UnRegisterResponse(this.gameObject);
            escapeResponse = false;
        }
    }
}
