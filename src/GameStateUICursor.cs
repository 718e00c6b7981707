using FC.DS;
using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The drag cursor: a static overlay that shows the card being dragged under the finger. The
/// party and upgrade screens activate it on show and disable it when they leave; while a card is
/// dragged they set it with SetCardCursor, ask UICursorInCollisionArea where it was dropped and
/// clear it again.
/// </summary>
public class GameStateUICursor : GameState
{
    public const string StateName = "UICursor";

    public const string DataStore_UICursor = "DataStore_UICursor";

    /// <summary>Above the screens and pop-ups the cards are dragged on, below the tutorial.</summary>
    private const int CursorGroup = 19;

    private UIScreen screen;
    private UINode cursor;
    private bool dragging;
    private bool rigidbody;

    public override string id
    {
        get { return StateName; }
    }

    public override bool IsStatic
    {
        get { return true; }
    }

    public override void Initialize()
    {
        CreateDataStoreClass<DeckItemVO>(DataStore_UICursor);
    }

    /// <summary>
    /// The screen is created once and kept, because the state is static.
    /// </summary>
    protected override void OnEnter(object data)
    {
        if (screen == null)
        {
            screen = CreateScreen(StateName);
            cursor = screen.GetUINode("ID_Cursor");
            UIDataLinkPortrait.Link(cursor.GetUINode("Card"), DataStore_UICursor, string.Empty);
        }
        ClearCursor();
        PushScreen(screen, CursorGroup);
    }

    protected override void OnLeave()
    {
        ClearCursor();
        RemoveScreen(StateName, CursorGroup);
    }

    /// <summary>
    /// Keeps the cursor under the finger while a card is dragged.
    /// </summary>
    public override void OnUpdate()
    {
        if (dragging)
        {
            FollowTouch();
        }
    }

    /// <summary>
    /// Shows the card on the cursor, under the finger.
    /// </summary>
    public void SetCardCursor(DeckItemVO vo)
    {
        if (cursor == null || vo == null)
        {
            return;
        }
        GameState.GetDataStore(DataStore_UICursor).SetValue(string.Empty, vo);
        dragging = true;
        FollowTouch();
        cursor.gameObject.SetActive(true);
    }

    /// <summary>
    /// Makes the dragged card a body that collides with what it passes over (hasRigidbody), until
    /// the cursor is cleared: the party cells it may replace take it only then, and the tutorial
    /// leaves it off while it turns the cells off. The drop check (UICursorInCollisionArea) does
    /// not depend on it.
    /// </summary>
    public void SetCursorRigidbody()
    {
        rigidbody = true;
    }

    /// <summary>True while a card is on the cursor and the cursor takes part in collisions.</summary>
    public bool hasRigidbody
    {
        get { return dragging && rigidbody; }
    }

    /// <summary>
    /// Whether the finger (where the cursor is) lies on the area's node.
    /// </summary>
    public bool UICursorInCollisionArea(GameObject area)
    {
        if (area == null || !area.activeInHierarchy)
        {
            return false;
        }
        UINode node = area.GetComponent<UINode>();
        return node != null && node.HitTest(UICamera.lastTouchPosition);
    }

    /// <summary>
    /// Hides the cursor and takes the card off it.
    /// </summary>
    public void ClearCursor()
    {
        dragging = false;
        rigidbody = false;
        if (cursor != null)
        {
            cursor.gameObject.SetActive(false);
        }
        DataStore ds = GameState.GetDataStore(DataStore_UICursor);
        if (ds != null)
        {
            ds.SetValue(string.Empty, null);
        }
    }

    private void FollowTouch()
    {
        UINode parent = cursor.parent;
        cursor.position = parent != null ? parent.WorldToUIPoint(UICamera.lastTouchPosition) : UICamera.lastTouchPosition;
    }
}
