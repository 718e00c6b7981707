using System.Collections.Generic;
using UnityEngine;

namespace FC.UI
{
    /// <summary>
    /// The touch screen's stand-in for the host program and tests: it finds what a finger would
    /// touch and sends the messages the UI camera sends for a tap, typing or a drag. Messages go
    /// to the touched object (every script on it, by SendMessage), to the node's eventHandler
    /// for presses and drags, and to UICamera.genericEventHandler. Positions are node centres
    /// in UI root coordinates, from the layouts. lastReport says what happened.
    /// </summary>
    public static class UITouch
    {
        /// <summary>Steps a drag is cut into.</summary>
        public const int DragSteps = 5;

        /// <summary>What the last call did or why it did nothing.</summary>
        public static string lastReport = string.Empty;

        /// <summary>
        /// The object a touch on the node of that name lands on: the first active node of that
        /// name in the visible screens, top screen first ("Parent/Child" finds Child under
        /// Parent; "List[2]" is item 2 of a list). When a screen mask (a screen named ScreenMask,
        /// or any screen whose root takes touches) lies above the node, the touch lands on the
        /// mask, which is returned, and lastReport says so. Null when nothing of that name shows.
        /// </summary>
        public static GameObject FindTopmost(string nameOrPath)
        {
            ScreensManager manager = ScreensManager.Instance;
            if (manager == null || string.IsNullOrEmpty(nameOrPath))
            {
                lastReport = "no UI";
                return null;
            }
            string[] steps = nameOrPath.Split('/');
            List<UIScreen> visible = manager.VisibleScreens();
            UINode found = null;
            foreach (UIScreen screen in visible)
            {
                found = FindShown(screen, steps[0], true);
                for (int i = 1; i < steps.Length && found != null; i++)
                {
                    found = FindShown(found, steps[i], false);
                }
                if (found != null)
                {
                    break;
                }
            }
            if (found == null)
            {
                GameObject other = GameObject.Find(nameOrPath);
                lastReport = other != null ? "'" + nameOrPath + "' is not in a screen" : "nothing named '" + nameOrPath + "' is shown";
                return other;
            }
            UIScreen own = found.GetComponentInParent<UIScreen>();
            foreach (UIScreen screen in visible)
            {
                if (screen == own)
                {
                    break;
                }
                if ((screen.id == UIConsts.Name.ScreenMask || screen.click) && screen.layer > found.frameLayer)
                {
                    lastReport = "the touch on '" + nameOrPath + "' (screen " + (own != null ? own.id : "?") +
                                 ") lands on '" + screen.id + "' (group " + manager.GroupOf(screen) + ") above it";
                    return screen.gameObject;
                }
            }
            lastReport = "'" + nameOrPath + "' found in screen " + (own != null ? own.id : "?");
            return found.gameObject;
        }

        /// <summary>
        /// Taps the object: OnPress(true), OnPress(false), OnClick. An object that is not active,
        /// or a node whose click is false (or that is disabled), takes no touch (returns false).
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (!Touchable(go))
            {
                return false;
            }
            UICamera.lastTouchPosition = CentreOf(go);
            Send(go, "OnPress", true, true);
            Send(go, "OnPress", false, true);
            Send(go, "OnClick", null, false);
            lastReport = "clicked '" + go.name + "'";
            return true;
        }

        /// <summary>
        /// Types text into the input on the node: it takes the focus (UICamera.selectedObject),
        /// its value is replaced by the characters that its onValidate lets through, one by one,
        /// and the node gets OnSubmit.
        /// </summary>
        public static bool Type(GameObject node, string text)
        {
            if (node == null || !node.activeInHierarchy)
            {
                lastReport = "the input is not shown";
                return false;
            }
            UIInput input = node.GetComponent<UIInput>();
            if (input == null)
            {
                input = node.GetComponentInChildren<UIInput>();
            }
            if (input == null)
            {
                lastReport = "'" + node.name + "' has no input";
                return false;
            }
            UICamera.selectedObject = input.gameObject;
            input.value = string.Empty;
            input.Type(text);
            input.Submit();
            lastReport = "typed \"" + input.value + "\" into '" + input.gameObject.name + "'";
            return true;
        }

        /// <summary>
        /// Presses from, drags it in steps to the centre of to (OnDrag(delta) each step, deltas in
        /// UI pixels, y down, with UICamera.lastTouchPosition following), sends OnDrop(from) to
        /// `to`, and lets go (OnPress(false) to from).
        /// </summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            if (!Touchable(from))
            {
                return false;
            }
            if (to == null || !to.activeInHierarchy)
            {
                lastReport = "the drop target is not shown";
                return false;
            }
            Vector2 start = CentreOf(from);
            Vector2 end = CentreOf(to);
            UICamera.lastTouchPosition = start;
            Send(from, "OnPress", true, true);
            Vector2 delta = (end - start) / DragSteps;
            for (int i = 0; i < DragSteps; i++)
            {
                UICamera.lastTouchPosition = start + delta * (i + 1);
                if (from != null)
                {
                    Send(from, "OnDrag", delta, true);
                }
            }
            UICamera.lastTouchPosition = end;
            Send(to, "OnDrop", from, false);
            if (from != null)
            {
                Send(from, "OnPress", false, true);
            }
            lastReport = "dragged '" + (from != null ? from.name : "?") + "' onto '" + to.name + "'";
            return true;
        }

        /// <summary>The centre of the object's node in UI root coordinates (the last touch point when it has none).</summary>
        public static Vector2 CentreOf(GameObject go)
        {
            UINode node = go != null ? go.GetComponent<UINode>() : null;
            if (node == null)
            {
                return UICamera.lastTouchPosition;
            }
            return node.UIToWorldPoint(Vector2.zero, UIMath.Center);
        }

        private static bool Touchable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                lastReport = "the object is not shown";
                return false;
            }
            UINode node = go.GetComponent<UINode>();
            if (node != null && (!node.click || !node.enabled))
            {
                lastReport = "'" + go.name + "' takes no touch (click is off)";
                return false;
            }
            return true;
        }

        private static void Send(GameObject go, string message, object arg, bool toHandler)
        {
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (toHandler && go != null)
            {
                UINode node = go.GetComponent<UINode>();
                if (node != null && node.eventHandler != null && node.eventHandler.gameObject != go)
                {
                    node.eventHandler.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
                }
            }
            GameObject generic = UICamera.genericEventHandler;
            if (generic != null && generic != go)
            {
                generic.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>An active node of that name under root ("Name[i]" is item i of a list); root itself counts when self is set.</summary>
        private static UINode FindShown(UINode root, string id, bool self)
        {
            if (self)
            {
                UINode node = UINode.Find(root.transform, id, true);
                if (node == null)
                {
                    node = UINode.FindItem(root, id, true);
                }
                return node != null && node.gameObject.activeInHierarchy ? node : null;
            }
            foreach (Transform child in root.transform)
            {
                UINode node = UINode.Find(child, id, true);
                if (node == null)
                {
                    UINode childNode = child.GetComponent<UINode>();
                    if (childNode != null)
                    {
                        node = UINode.FindItem(childNode, id, true);
                    }
                }
                if (node != null && node.gameObject.activeInHierarchy)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
