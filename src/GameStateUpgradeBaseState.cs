using System.Collections.Generic;
using FC;
using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// Shared base of the card upgrade screens (enhance, and evolve and sell, which its side menu
/// leads to): the list of the player's cards that can be fed to the upgrade (sacrificeCards, in
/// the store DataStoreSacrificeCards, which the screen creates), its sort panel, the drag cursor
/// that carries a card onto the upgrade panel, and the side menu actions. It follows the party
/// screens' design: RegisterDataStore, UnRegisterDataStore, InitDataStore and InitScreen are
/// filled in by the screen, which calls them from OnEnter and calls the base's too. It is not a
/// state of its own and is not registered.
/// </summary>
public abstract class GameStateUpgradeBaseState : GameState
{
    /// <summary>The store of the card list the upgrade is fed from (created by the screen).</summary>
    protected const string DataStore_SacrificeCards = "DataStoreSacrificeCards";

    /// <summary>The store of the sort options.</summary>
    protected const string DataStore_SortOptions = SortOptionItemDataLink.DataStore_SortOptions;

    /// <summary>The node a dragged card has to be dropped on: the upgrade panel, with its card slots.</summary>
    protected const string Node_CollisionArea = "ID_MainCardPanel";

    /// <summary>Every card the player owns, by gid (the screen fills it).</summary>
    protected Dictionary<int, DeckItemVO> allData = new Dictionary<int, DeckItemVO>();

    /// <summary>The cards that can be fed to the upgrade.</summary>
    protected DataList<DeckItemVO> sacrificeCards = new DataList<DeckItemVO>();

    /// <summary>The DeckItemVO field the list is sorted by, chosen in the sort panel; empty until then.</summary>
    protected string prop = string.Empty;

    /// <summary>The sort used while no field has been chosen.</summary>
    protected string prop_default = "star";

    /// <summary>Whether the chosen sort is descending.</summary>
    protected bool desc = true;

    /// <summary>The drop target of dragged cards (Node_CollisionArea).</summary>
    protected UINode collisionArea;

    private GameStateUICursor uiCursor;
    private UIPanel cardListDragPanel;
    private UINode sortPanel;
    private UINode eventHandler;

    #region Data stores and screen

    /// <summary>Creates the stores of the screen; the base's is the sort options store.</summary>
    protected virtual void RegisterDataStore()
    {
        CreateDataStoreClass<List<SortOptionItemDataLink.SortOptionItem>>(DataStore_SortOptions);
    }

    protected virtual void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_SortOptions);
    }

    /// <summary>Fills the stores, on each entry; the base fills the sort options.</summary>
    protected virtual void InitDataStore()
    {
        GameState.GetDataStore(DataStore_SortOptions).SetValue(string.Empty, SortOptionItemDataLink.GetSortOptions());
    }

    /// <summary>
    /// Links the parts every upgrade screen has: the card list's drag panel ("CardList"), the sort
    /// panel ("sortSelect", its options "sortOptions") and the drop target (Node_CollisionArea).
    /// </summary>
    protected virtual void InitScreen(UIScreen screen)
    {
        UINode cardList = screen.GetUINode("CardList");
        cardListDragPanel = cardList != null ? cardList.parent as UIPanel : null;

        UINode sortOptions = screen.GetUINode("sortOptions");
        if (sortOptions != null)
        {
            UICustomListLink sortLink = UICustomListLink.Link<SortOptionItemDataLink>(sortOptions, DataStore_SortOptions, string.Empty);
            sortLink.actions.On<SortOptionItemDataLink>(SortOptionItemDataLink.Event_ItemClick, SortList);
        }
        sortPanel = screen.GetUINode("sortSelect");
        if (sortPanel != null)
        {
            sortPanel.gameObject.SetActive(false);
        }

        collisionArea = screen.GetUINode(Node_CollisionArea);
    }

    /// <summary>
    /// Links the card list ("CardList", scrolled by "uiCardListScrollBar") to the store of
    /// sacrificeCards: a tap shows the card's profile, a drag picks the card up, and onDrop is
    /// called when it is let go.
    /// </summary>
    protected void LinkCardList(UIScreen screen, Action<GameObject> onDrop)
    {
        UINode cardList = screen.GetUINode("CardList");
        UICustomListLink listLink = UICustomListLink.Link<UIDataLinkPortrait>(cardList, DataStore_SacrificeCards, "list");
        listLink.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
        listLink.actions.On<GameObject>("Event_OnDragXStartCard", OnDragStartCard);
        listLink.actions.On<GameObject>("Event_OnDropXCard", onDrop);
        (screen.GetUINode("uiCardListScrollBar") as UIScrollBar).SetDocumentTarget(cardList);
    }

    /// <summary>
    /// Links the cards on the upgrade panel: a tap shows the card's profile, a drag picks the card
    /// up, and onDrop is called when it is let go.
    /// </summary>
    protected void LinkPanelCards(UIDataLink link, Action<GameObject> onDrop)
    {
        link.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
        link.actions.On<GameObject>("Event_OnDragStartCard", OnDragStartCard);
        link.actions.On<GameObject>("Event_OnDropCard", onDrop);
    }

    /// <summary>
    /// The side menu of the evolve and sell screens: sort, enhance, the other of the two screens
    /// (spriteName, text, callBack) and back; and their background. The screen's OnShow calls it
    /// before the base's.
    /// </summary>
    protected void ShowSideMenu(string spriteName, string text, Action<GameStateMenu.MenuDataItem> callBack)
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("sort", "sidebar.upgrade.sort", string.Empty, Sort, false, false, false);
        menuData.AddMenuItem("enhance", "sidebar.upgrade.enhance", "GotoEnhanceCard", null, false, false, false);
        menuData.AddMenuItem(spriteName, text, string.Empty, callBack, false, false, false);
        menuData.AddMenuItem("back", "sidebar.common.back", string.Empty, Back, false, false, false);
        menuData.bShowBuyGems = true;
        GameState.ActiveState("menu", menuData, true);
        GameState.ActiveState("Background", "Art/Common/background/common_bg");
    }

    #endregion

    #region State

    /// <summary>
    /// Each visit starts with the default sort. The drag cursor is the static "UICursor" state.
    /// </summary>
    protected override void OnEnter(object data)
    {
        prop = string.Empty;
        uiCursor = GetState("UICursor") as GameStateUICursor;
    }

    /// <summary>
    /// Follows the screen's own OnShow (menu and background): shows the drag cursor overlay and
    /// hides the chat; one finger drags at a time.
    /// </summary>
    protected override void OnShow()
    {
        GameState.ActiveState("UICursor", null, true);
        GameState.DisableState("ChatDialoge");
        Input.multiTouchEnabled = false;
    }

    protected override void OnPaused()
    {
        GameState.DisableState("menu");
    }

    protected override void OnLeave()
    {
        GameState.DisableState("UICursor");
        Input.multiTouchEnabled = true;
    }

    #endregion

    #region Card list

    /// <summary>Sorts the card list by that field and publishes it; the list scrolls back to its start.</summary>
    protected void SetSacrificeCards(string propStr, bool isDesc)
    {
        DeckProxy.GetInstance().TwiceSort2(sacrificeCards.list, propStr, isDesc);
        GameState.GetDataStore(DataStore_SacrificeCards).SetValue(string.Empty, sacrificeCards);
        if (cardListDragPanel != null)
        {
            cardListDragPanel.Reset();
        }
    }

    /// <summary>The card of that gid in the list, or null.</summary>
    protected DeckItemVO GetDeckItemVO(DataList<DeckItemVO> list, int gid)
    {
        if (list == null || list.list == null)
        {
            return null;
        }
        foreach (DeckItemVO vo in list.list)
        {
            if (vo != null && vo.gid == gid)
            {
                return vo;
            }
        }
        return null;
    }

    /// <summary>A chosen sort option: stored, applied, and the sort panel closes.</summary>
    private void SortList(SortOptionItemDataLink item)
    {
        if (item == null || item.data == null)
        {
            return;
        }
        prop = item.data.prop;
        desc = item.data.isDesc;
        item.ReSort(sacrificeCards.list);
        ApplySort();
        Sort(null);
    }

    /// <summary>Sorts and publishes the card list by the chosen sort, or the default one while none is chosen.</summary>
    protected void ApplySort()
    {
        if (string.IsNullOrEmpty(prop))
        {
            SetSacrificeCards(prop_default, true);
        }
        else
        {
            SetSacrificeCards(prop, desc);
        }
    }

    /// <summary>Shows the card's profile (the card is the parameter of its node's listener).</summary>
    protected void ShowCardDetail(GameObject obj)
    {
        DeckItemVO item = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (item != null)
        {
            CardProfileData cardData = new CardProfileData();
            cardData.item = item;
            GameState.PushState("CardProfile", cardData);
        }
    }

    /// <summary>A disabled button looks disabled and takes no touch.</summary>
    protected void SetButtonEnable(UISpriteSliced button, bool enable)
    {
        if (button == null)
        {
            return;
        }
        button.click = enable;
        UIButtonSliced sliced = button as UIButtonSliced;
        if (sliced != null)
        {
            sliced.lockDisable = !enable;
            sliced.slicedData = enable ? sliced.normalSliceData : sliced.disableSliceData;
        }
        else
        {
            button.SetData(enable ? "normal" : "disable");
        }
    }

    /// <summary>Says what is wrong (the string of textKey) with the error sound, in a dialog with OK.</summary>
    protected void ShowError(string textKey)
    {
        SoundHelper.PlaySFX("UI/Error");
        GameState.PushState("confirmDialoge", new ConfirmDialogeData(StringUtil.GetString(textKey), string.Empty, ConfirmDialogeData.ButtonFlag.OK));
    }

    #endregion

    #region Drag cursor

    /// <summary>A card is picked up with its sound, and the cursor carries it.</summary>
    protected void OnDragStartCard(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Piece/PickUp");
        SetCursor(obj);
    }

    /// <summary>
    /// A dragged card is let go (ClearCursor): the card when it was dropped on the upgrade panel
    /// (onPanel) or off it (not onPanel), else null.
    /// </summary>
    protected DeckItemVO DroppedCard(GameObject obj, bool onPanel)
    {
        DeckItemVO vo = UIEventListener.Get(obj).parameter as DeckItemVO;
        ClearCursor(obj);
        if (vo == null || InCollision() != onPanel)
        {
            return null;
        }
        return vo;
    }

    /// <summary>
    /// A card is picked up: it dims, its list stops scrolling with the finger, and the cursor
    /// carries the card. SetCursor and ClearCursor come in pairs, one card at a time.
    /// </summary>
    protected void SetCursor(GameObject obj)
    {
        UINode node = obj.GetComponent<UINode>();
        if (node == null)
        {
            return;
        }
        DataLinkCardBase cardBase = obj.GetComponent<DataLinkCardBase>();
        if (cardBase != null)
        {
            cardBase.SetAlpha(0.5f);
        }
        eventHandler = node.eventHandler;
        node.eventHandler = null;
        DeckItemVO vo = UIEventListener.Get(obj).parameter as DeckItemVO;
        if (uiCursor != null && vo != null)
        {
            uiCursor.SetCardCursor(vo);
        }
    }

    /// <summary>The card is let go: as it was before SetCursor, and the cursor empties.</summary>
    protected void ClearCursor(GameObject obj)
    {
        UINode node = obj.GetComponent<UINode>();
        if (node == null)
        {
            return;
        }
        node.eventHandler = eventHandler;
        if (uiCursor != null)
        {
            uiCursor.ClearCursor();
        }
        DataLinkCardBase cardBase = obj.GetComponent<DataLinkCardBase>();
        if (cardBase != null)
        {
            cardBase.SetAlpha(1f);
        }
    }

    /// <summary>Whether the dragged card is over the upgrade panel (the drop target).</summary>
    protected bool InCollision()
    {
        if (uiCursor == null || collisionArea == null)
        {
            return false;
        }
        return uiCursor.UICursorInCollisionArea(collisionArea.gameObject);
    }

    #endregion

    #region Side menu

    /// <summary>Opens or closes the sort panel.</summary>
    protected void Sort(GameStateMenu.MenuDataItem item)
    {
        if (sortPanel != null)
        {
            sortPanel.gameObject.SetActive(!sortPanel.gameObject.activeInHierarchy);
        }
    }

    /// <summary>To the evolve screen, in place of this one.</summary>
    protected void PushEvolve(GameStateMenu.MenuDataItem item)
    {
        if (isMyInTop())
        {
            GameState.GotoState("evolveCard", null, false);
        }
    }

    /// <summary>To the sell screen, in place of this one.</summary>
    protected void PushSell(GameStateMenu.MenuDataItem item)
    {
        if (isMyInTop())
        {
            GameState.GotoState("sellCard", null, false);
        }
    }

    /// <summary>Home.</summary>
    protected void Back(GameStateMenu.MenuDataItem item)
    {
        if (isMyInTop())
        {
            GameState.GotoState("chrome", null, true);
        }
    }

    #endregion
}
