/*
 * Builds a help screen whose left column lists section titles and topic buttons taken from the
 * help table, and whose right side shows the title and text of the selected topic. OnEnter looks
 * up the template and container nodes, CreateMenus clones a title label per section and a button
 * per topic into the parent, and Sort stacks them vertically. The first button is clicked one
 * frame later, so one topic is always open. Each BtnMenu holds its help item and calls back into
 * the state to fill the content labels and restyle all buttons.
 */
using System.Collections.Generic;
using FC;
using FC.UI;

/// <summary>
/// Help
/// </summary>
public class GameStateHelp : FC.State.GameState {
	public const string StateName = "help";
	const float BTN_HEIGHT = 72f;
	const float LABEL_HEIGHT = 45f;

	/// <summary>
	/// Running vertical position for layout, seeded from the title template's y in OnEnter and
	/// advanced by Sort.
	/// </summary>
	float m_fOffset = 0;
	Dictionary<string, GDS_HelpItem[]> m_dicHelp;
	UINode m_btnClone; 
	UINode m_TitleClone;
	UINode m_ContentInfo;
	UINode m_ContentTitle;
	UINode m_Parent;
	/// <summary>
	/// Title labels and buttons in display order; Sort walks this list, so insertion order is
	/// layout order.
	/// </summary>
	List<UINode>	m_lstNode = new List<UINode>();
	List<BtnMenu>	m_lstMenus = new List<BtnMenu>();
	public override string id
	{
		get { return StateName; }
	}

	public override void Initialize() {}

	public override void Dispose() {
		base.Dispose();
	}

	/// <summary>
	/// Restores the sidebar and background when this state becomes active again after another state
	/// on top of it is removed.
	/// </summary>
	protected override void OnContinued(string prevID)
	{
		SetMenuAndBackground();
	}

	protected override void OnEnter(object data)
	{
		m_dicHelp = GDSUtil.gdsVO.help;
		UIScreen screen = CreateScreen("Help");
		m_ContentTitle = screen.GetUINode ("TitleLabel");
		m_ContentInfo = screen.GetUINode ("ContentLabel");
		m_btnClone = screen.GetUINode ("BtnClone");
		m_TitleClone = screen.GetUINode ("TitleClone");
		m_Parent = screen.GetUINode ("Parent");
		m_fOffset = m_TitleClone.position.y;
		UINode close = screen.GetUINode ("close");
		UIEventListener.Get (close.gameObject).onClick = OnClose;
		CreateMenus ();
		UINode wholePanel = screen.GetUINode ("WholePanel");
		// The templates are moved under WholePanel and hidden only after CreateMenus has cloned
		// them, so the clones stay active and remain the only children of Parent built here.
		m_btnClone.parent = wholePanel;
		m_btnClone.transform.parent = wholePanel.transform;
		m_TitleClone.parent = wholePanel;
		m_TitleClone.transform.parent = wholePanel.transform;
		m_btnClone.gameObject.SetActive (false);
		m_TitleClone.gameObject.SetActive (false);
		SetMenuAndBackground ();
		// Pushed at layer 10; OnLeave pops the same layer.
		PushScreen(screen, 10);
	}

	void SetMenuAndBackground()
	{
		GameStateMenu.MenuData menu = new GameStateMenu.MenuData ();
		// The sidebar offers only a back entry, which pops this state.
		menu.AddMenuItem ("back", "sidebar.common.back", "PopState", null, false, false, false);
		DisableState ("ChatDialoge");
		ActiveState ("menu", menu, true);
		ActiveState ("Background","Art/Common/background/common_bg", true);
	}

	void CreateMenus()
	{
		m_lstNode.Clear ();
		m_lstMenus.Clear ();
		if (m_dicHelp == null || null == m_btnClone || null == m_TitleClone)
			return;
		// Each dictionary key becomes a section title followed by that section's buttons, so the
		// list alternates title, buttons, title, buttons.
		foreach (var item in m_dicHelp) {
			UINode node = UnityEngine.Object.Instantiate (m_TitleClone) as UINode;
			CreateLabel (node, item.Key);
			for (int i = 0; i < item.Value.Length; i++) {
				// Items with buttonId 100 get no button in the list.
				if (item.Value [i].buttonId == 100) {
					continue;
				}
				UINode btnNode = UnityEngine.Object.Instantiate (m_btnClone) as UINode;
				btnNode.parent = m_Parent;
				btnNode.transform.parent = m_Parent.transform;
				btnNode.eventHandler = m_Parent;
				BtnMenu btnMenu = new global::GameStateHelp.BtnMenu ();
				btnMenu.Init (this, btnNode, item.Value [i], m_Parent);
				m_lstNode.Add (btnNode);
				m_lstMenus.Add (btnMenu);
			}
		}
		// Deferred one frame so the cloned buttons are set up before the first topic is selected.
		Coroutines.NextFrame (() =>
		                      {
			if (m_lstMenus.Count > 0)
				m_lstMenus[0].OnClick(null);
		});
		Sort ();
	}

	void ResetBtnState()
	{
		foreach (var item in m_lstMenus) {
			item.SetBtnState(false);
		}
	}

	/// <summary>
	/// Titles advance the offset by 45 and buttons by 72, but a button directly before a title
	/// advances only 58. Starting at 0: title at 0, buttons at 45 and 117, next title at 175.
	/// </summary>
	void Sort()
	{
		for (int i = 0; i < m_lstNode.Count; i++) {
			if(null == m_lstNode[i])
				continue;
			m_lstNode[i].position = new UnityEngine.Vector2(m_lstNode[i].position.x, m_fOffset);
			// A node counts as a label only when its id contains "Title"; any other node is spaced
			// as a button.
			if(m_lstNode[i].id.Contains("Title")) {
				m_fOffset += LABEL_HEIGHT;
			}
			else
			{
				m_fOffset += BTN_HEIGHT;
				int next = i+1;
				if(next < m_lstNode.Count && m_lstNode[next].id.Contains("Title")) {
					m_fOffset -= 14;
				}
			}
		}
	}

	void CreateLabel(UINode node, string name)
	{
		if(null != node)
		{
			node.parent = m_Parent;
			node.transform.parent = m_Parent.transform;
			node.SetData(StringUtil.GetString(name));
			m_lstNode.Add(node);
		}
	}

	/// <summary>
	/// Both arguments are localisation keys; each label is skipped if its node was not found.
	/// </summary>
	void SetContentInfo(string title, string info)
	{
		if (null != m_ContentTitle)
			m_ContentTitle.SetData (StringUtil.GetString(title));
		if (null != m_ContentInfo)
			m_ContentInfo.SetData (StringUtil.GetString(info));
	}

	protected override void OnLeave()
	{
		m_lstNode.Clear ();
		m_lstMenus.Clear ();
		PopScreen (10);
	}

	bool IsOldDevice ()
	{
		return false;
	}

	void OnClose(UnityEngine.GameObject obj)
	{
		// Leaves help entirely and then switches to the "chrome" state.
		PopState ();
		FC.State.GameState.GotoState ("chrome", null, false);
	}

	public class BtnMenu
	{
		/// <summary>
		/// Owning state, used to update the content panel and to reset sibling buttons.
		/// </summary>
		GameStateHelp m_gs;
		GDS_HelpItem m_HelpItem;
		UIButtonSliced m_btnNode;
		/// <summary>
		/// Sets the button caption from the item's localised key and routes clicks on the "Btn"
		/// child to OnClick.
		/// </summary>
		public void Init(GameStateHelp gs, UINode node, GDS_HelpItem item, UINode parent)
		{
			m_gs = gs;
			m_HelpItem = item;
			UINode message = node.GetUINode ("Message");
			message.SetData (StringUtil.GetString (item.button));
			m_btnNode = node.GetUINode ("Btn") as UIButtonSliced;
			m_btnNode.eventHandler = parent;
			UIEventListener.Get (m_btnNode.gameObject).onClick = OnClick;
		}

		public void OnClick(UnityEngine.GameObject obj)
		{
			if(null == m_gs || null == m_HelpItem)
				return;
			// Ids 99 and 100 open external services and never change the content panel or the
			// selection.
			if(m_HelpItem.buttonId == 99) {
				KSDK.OpenSaleForce();
				return;
			}
			else if(m_HelpItem.buttonId == 100) {
				int uid = PlayerInfoUtil.uid;
				string userName = PlayerInfoUtil.name + "_" + GameStateLogin.world;
				PrivetorLab.ADS.KADS.OpenUserVoice(uid,userName);
				return;
			}
			m_gs.SetContentInfo (m_HelpItem.title, m_HelpItem.content);
			// All buttons are reset before this one is marked, so only one button shows the
			// selected look.
			m_gs.ResetBtnState ();
			SetBtnState (true);
		}

		public void SetBtnState(bool bSelect)
		{
			// Selected buttons use the pressed slice and all others use the disabled slice, for
			// both current and normal state.
			if (bSelect) {
				m_btnNode.slicedData = m_btnNode.pressSliceData;
				m_btnNode.normalSliceData = m_btnNode.pressSliceData;

			}
			else {
				m_btnNode.slicedData = m_btnNode.disableSliceData;
				m_btnNode.normalSliceData = m_btnNode.disableSliceData; 
			}
		}
	}
}
