/*
 * Tests the UI framework on its own, with a ScreensManager built from config/UIConfig: screen
 * layouts and node lookup, a grid linked to a data-store array, clicks through UIEventListener,
 * layered screen groups, drags and tweens. Engine.Frame advances time wherever the framework
 * updates on frames. The two helper behaviours below let the tests see list data and drag events.
 */
using System;
using System.Linq;
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI framework on the engine stand-in: layouts, list links, touches and screen groups.
/// </summary>
[Collection("Engine")]
public class UITests : IDisposable
{
    private readonly ScreensManager screens;

    public UITests()
    {
        Engine.Reset();
        Facade.Instance.PreInit(new FacadeConfig());
        // The tests use this instance throughout, not ScreensManager.Instance.
        screens = new ScreensManager(JSON.ParseObject<UIConfig>(Assets.LoadText("config/UIConfig")));
    }

    public void Dispose()
    {
        Engine.Reset();
    }

    /// <summary>Shows the "name" field of its element on the item's Menu_Desc label.</summary>
    public class NameItemLink : UIDataLink
    {
        public override void OnDataChanged(object data)
        {
            // Each item receives its array element as a JToken, and its name field goes onto the
            // item's Menu_Desc label.
            GetComponent<UINode>().GetUINode("Menu_Desc").SetData(((JToken)data)["name"]);
        }
    }

    /// <summary>Adds up the drags its node gets and remembers what was dropped on it.</summary>
    public class DragRecorder : MonoBehaviour
    {
        public Vector2 dragged;
        public GameObject dropped;

        void OnDrag(Vector2 delta)
        {
            // Sums every delta, so the total is the offset from where the drag began.
            dragged += delta;
        }

        void OnDrop(GameObject go)
        {
            dropped = go;
        }
    }

    [Fact]
    public void LayoutGivesNodesOfTheirTypesFoundByIdAtDepth()
    {
        UIScreen dialog = screens.CreateScreen("confirmDialoge");

        // A created screen stays inactive until it is pushed.
        Assert.False(dialog.gameObject.activeSelf);
        Assert.IsType<UILabel>(dialog.GetUINode("ok_value"));
        Assert.IsType<UIButtonSliced>(dialog.GetUINode("ButtonOK"));
        // GetUINode finds nodes by id at any depth; ok_value's grandparent is ButtonOKPanel.
        Assert.Equal("ButtonOKPanel", dialog.GetUINode("ok_value").parent.parent.id);
    }

    [Fact]
    public void ListBoundToStorePathFollowsTheArray()
    {
        UIScreen menu = screens.CreateScreen("menu");
        screens.PushScreen(menu, 15);
        DataStore store = Facade.Instance.dataStoreManager.CreateDataStoreJson("items");
        store.SetValue("list", JArray.Parse("[{'name':'a'},{'name':'b'},{'name':'c'}]"));
        UIGrid grid = (UIGrid)menu.GetUINode("Menu_List");

        UICustomListLink.Link<NameItemLink>(grid, "items", "list");
        // The grid is checked only after a frame, once the link has filled it from the store's
        // three elements.
        Engine.Frame(0.1f);
        Assert.Equal(3, grid.count);
        // Item paths take the form Menu_List[1]:Menu_Desc; the second element is b.
        Assert.Equal("b", ((UILabel)screens.GetUINode("Menu_List[1]:Menu_Desc")).text);

        store.SetValue("list", JArray.Parse("[{'name':'z'}]"));
        Engine.Frame(0.1f);
        Assert.Equal(1, grid.count);
        Assert.Equal("z", ((UILabel)grid.GetItem(0).GetUINode("Menu_Desc")).text);

        // No frame runs before this check, so clearing the array empties the grid at once.
        store.SetValue("list", new JArray());
        Assert.Empty(grid.GetChilds());
    }

    [Fact]
    public void ClickRunsTheOnClickSetThroughTheListener()
    {
        UIScreen dialog = screens.CreateScreen("confirmDialoge");
        screens.PushScreen(dialog, UIScreenIndex.Error);
        GameObject clicked = null;
        UIEventListener.Get(dialog.GetUINode("ButtonOK").gameObject).onClick = go => clicked = go;

        // Click reports true when the touch reached the node; the listener receives the button's
        // own GameObject.
        Assert.True(UITouch.Click(UITouch.FindTopmost("ButtonOK")));
        Assert.Same(dialog.GetUINode("ButtonOK").gameObject, clicked);
    }

    [Fact]
    public void DialogGroupShowsAboveFullScreenUntilPopped()
    {
        UIScreen background = screens.CreateScreen("background");
        screens.PushScreen(background, ScreenLayers.FullScreen);
        UIScreen mask = screens.CreateScreen("ScreenMask");
        screens.PushScreen(mask, UIScreenIndex.Error);
        screens.PushScreen(screens.CreateScreen("confirmDialoge"), UIScreenIndex.Error);

        // VisibleScreens lists the topmost first: the dialog and mask on the Error layer above the
        // full-screen background.
        Assert.Equal(new[] { "confirmDialoge", "ScreenMask", "background" }, screens.VisibleScreens().Select(s => s.id));
        // While the mask lies above, its object answers the lookup for ID_BackGround instead of
        // the background's node.
        Assert.Same(mask.gameObject, UITouch.FindTopmost("ID_BackGround"));

        // Each pop removes the latest screen of the Error group, the dialog and then the mask.
        screens.PopScreen(UIScreenIndex.Error);
        screens.PopScreen(UIScreenIndex.Error);
        Assert.Equal(new[] { "background" }, screens.VisibleScreens().Select(s => s.id));
        Assert.Same(background.GetUINode("ID_BackGround").gameObject, UITouch.FindTopmost("ID_BackGround"));
    }

    [Fact]
    public void DragCarriesTheTouchFromOneNodeOntoTheOther()
    {
        UIScreen dialog = screens.CreateScreen("confirmDialoge");
        screens.PushScreen(dialog, UIScreenIndex.Error);
        GameObject from = dialog.GetUINode("ButtonOK").gameObject;
        GameObject to = dialog.GetUINode("ButtonCancel").gameObject;
        DragRecorder fromRecorder = from.AddComponent<DragRecorder>();
        DragRecorder toRecorder = to.AddComponent<DragRecorder>();

        Assert.True(UITouch.Drag(from, to));
        // The start node's centre plus the summed deltas gives where the touch ended: inside the
        // target and outside the start.
        Vector2 end = UITouch.CentreOf(from) + fromRecorder.dragged;
        Assert.True(to.GetComponent<UINode>().HitTest(end));
        Assert.False(from.GetComponent<UINode>().HitTest(end));
        // The target's OnDrop receives the node the drag came from.
        Assert.Same(from, toRecorder.dropped);
    }

    [Fact]
    public void TweenRunsOnFramesAndCallsItsFinishedFunction()
    {
        UIScreen dialog = screens.CreateScreen("confirmDialoge");
        screens.PushScreen(dialog, UIScreenIndex.Error);
        UINode panel = dialog.GetUINode("DialogPanel");
        bool finished = false;
        UITweenScale tween = UITweenScale.Begin(panel.gameObject, 0.5f, new Vector2(2f, 2f));
        tween.finishedFunction = () => finished = true;

        Engine.Frame(0.25f);
        // Halfway through 0.5 s the scale is 1.5, which a linear run from 1 to 2 gives, checked to
        // three decimal places.
        Assert.Equal(1.5f, panel.scaleSize.x, 3);
        Assert.False(finished);
        Engine.Frame(0.25f);
        Assert.Equal(new Vector2(2f, 2f), panel.scaleSize);
        // The finished function runs on the frame the tween reaches its end, not before.
        Assert.True(finished);
    }
}
