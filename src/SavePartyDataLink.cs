/*
 * Binds the deck-profile save screen. SavePartyData exposes values computed from DeckProxy's
 * profile data. SavePartyDataLink wires the tip label, the option list and the Save, Load and
 * Close buttons to a data store of that type. Button clicks are re-emitted as named events on the
 * link's action hub, which the option list shares, so the owning state subscribes to all of them
 * in one place. The link also tracks the selected slot and enables the buttons from it.
 */
using FC.DS;
using FC.UI;
using System.Collections.Generic;
using UnityEngine;

public class SavePartyData
{
	public SavePartyData()
	{
	}

	public string partySelectTip
	{
		get
		{
			// Computed on each read. For example, 2 saved profiles out of a maximum of 4 reads "2
			// / 4". Republishing the store refreshes it.
			return DeckProxy.GetInstance().deckProfile.nProfile + " / " + DeckProxy.GetInstance().deckProfile.maxProfile;
		}
	}

	public List<DeckProfileOption> options
	{
		get
		{
			// Check runs before every read, and the list returned is the profile's own options
			// list.
			DeckProxy.GetInstance().deckProfile.Check();
			return DeckProxy.GetInstance().deckProfile.profile.options;
		}
	}
}

public class SavePartyDataLink : UIDataLink
{
	public SavePartyDataLink()
	{
	}

	/// <summary>
	/// Reuses a link already on the node. Each button's listener is cleared before onClick is
	/// assigned, so handlers from an earlier link don't stay attached. Sync at the end pushes the
	/// current store value into the bound nodes.
	/// </summary>
	public static SavePartyDataLink DataLink(UINode go, string dsID, string path)
	{
		SavePartyDataLink link = go.GetComponent<SavePartyDataLink>();
		if (link == null)
		{
			link = go.gameObject.AddComponent<SavePartyDataLink>();
		}
		link.dataStoreID = dsID;
		link.dataPath = path;
		link.saveNode = go.GetUINode("Save") as UIButton;
		link.loadNode = go.GetUINode("Load") as UIButton;

		link.tipNode = go.GetUINode("tip");
		UIGeneralNodeLink.Link(link.tipNode, link.dataStoreID, "partySelectTip", null);

		link.optionListNode = go.GetUINode("optionList");
		UICustomListLink optionList = UICustomListLink.Link<DeckOptionItemDataLink>(link.optionListNode, link.dataStoreID, "options");
		// The list's item events, such as renaming and clicking an option, then go out through
		// this link's actions, where the state subscribes.
		optionList.actions = link.actions;

		GameObject saveObject = link.saveNode.gameObject;
		UIEventListener saveListener = UIEventListener.Get(saveObject);
		saveListener.ClearAll();
		saveListener.parameter = saveObject;
		saveListener.onClick = new UIEventListener.VoidDelegate(link.Save);

		GameObject loadObject = link.loadNode.gameObject;
		UIEventListener loadListener = UIEventListener.Get(loadObject);
		loadListener.ClearAll();
		loadListener.parameter = loadObject;
		loadListener.onClick = new UIEventListener.VoidDelegate(link.Load);

		GameObject closeObject = go.GetUINode("Close").gameObject;
		UIEventListener closeListener = UIEventListener.Get(closeObject);
		closeListener.ClearAll();
		closeListener.parameter = closeObject;
		closeListener.onClick = new UIEventListener.VoidDelegate(link.Close);

		link.Sync();
		return link;
	}

	protected void Save(GameObject obj)
	{
		base.actions.Emit<GameObject>(Event_SaveParty_Save, obj);
	}

	protected void Load(GameObject obj)
	{
		base.actions.Emit<GameObject>(Event_SaveParty_Load, obj);
	}

	protected void Close(GameObject obj)
	{
		base.actions.Emit<GameObject>(Event_SaveParty_Close, obj);
	}

	/// <summary>
	/// Removes the highlight from the previous selection. An option whose index is below the owned
	/// profile count becomes selected and enables the buttons. A higher index is an unowned slot:
	/// the buttons are disabled and buyDeck, if given, is called.
	/// </summary>
	public void SetOptionItemsState(DeckOptionItemDataLink link, UIEventListener.VoidDelegate buyDeck)
	{
		if (this.selectedOption != null)
		{
			this.selectedOption.ShowHighLight(false);
		}
		if (link == null)
		{
			this.SetButtonState(false);
			return;
		}
		if (link.GetIndex() < DeckProxy.GetInstance().deckProfile.nProfile)
		{
			this.selectedOption = link;
			this.selectedOption.ShowHighLight(true);
			this.SetButtonState(true);
		}
		else
		{
			this.SetButtonState(false);
			if (buyDeck != null)
			{
				buyDeck(null);
			}
		}
	}

	private void SetButtonState(bool show)
	{
		this.loadNode.click = show;
		// Save also requires a selected slot and a deck that DeckProxy reports as not yet saved.
		// When show is true but these fail, Load is enabled while Save shows its disabled sprite.
		bool canSave = this.selectedOption != null && !DeckProxy.GetInstance().IsDeckSaved();
		this.saveNode.click = show && canSave;
		if (show)
		{
			this.loadNode.sprite = this.loadNode.hoverSprite;
			this.saveNode.sprite = canSave ? this.saveNode.hoverSprite : this.saveNode.disabledSprite;
		}
		else
		{
			this.loadNode.sprite = this.loadNode.disabledSprite;
			this.saveNode.sprite = this.saveNode.disabledSprite;
		}
	}

	public const string Event_SaveParty_Close = "Event_SaveParty_Close";

	public const string Event_SaveParty_Save = "Event_SaveParty_Save";

	public const string Event_SaveParty_Load = "Event_SaveParty_Load";

	private UINode tipNode;

	private UINode optionListNode;

	private UIButton saveNode;

	private UIButton loadNode;

	public DeckOptionItemDataLink selectedOption;

	private UINode buyNode;
}
