/*
 * Runs the deck-profile save and load screen. It publishes a SavePartyData view of DeckProxy's
 * profiles into one data store, binds SavePartyDataLink to it, and handles that link's events.
 * Save updates the selected profile through DeckProxy and then calls SaveDeck. Load switches
 * DeckProxy to the chosen profile and re-enters MainParty. Choosing a slot beyond the owned count
 * offers to buy one. Server replies reach OnNetEvent only while the screen is shown: a new slot
 * refreshes the store, and setDeck completes the save.
 */
using FC;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using System;
using UnityEngine;

public class GameStateSaveParty : GameStateBaseParty
{
	public GameStateSaveParty()
	{
	}

	public override string id
	{
		get
		{
			return "SaveParty";
		}
	}

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void RegisterDataStore()
	{
		base.CreateDataStoreClass<SavePartyData>("DataStore_SaveParty");
	}

	protected override void UnRegisterDataStore()
	{
		base.DeleteDataStore("DataStore_SaveParty");
	}

	protected override void InitDataStore()
	{
		this.savePartyData = new SavePartyData();
		GameState.GetDataStore("DataStore_SaveParty").SetValue(string.Empty, this.savePartyData);
	}

	protected override void OnShow()
	{
		base.OnShow();
	}

	/// <summary>
	/// The entry data is ignored. The menu is disabled while this screen is open, and MainParty
	/// re-enables it in its OnShow.
	/// </summary>
	protected override void OnEnter(object data)
	{
		this.RegisterDataStore();
		this.InitDataStore();
		this.party = base.CreateScreen(this.id);
		this.InitScreen(this.party);
		base.PushScreen(this.party, 10);
		GameState.DisableState("menu");
	}

	protected override void InitScreen(UIScreen screen)
	{
		this.savePartyDataLink = SavePartyDataLink.DataLink(screen, "DataStore_SaveParty", string.Empty);
		this.savePartyDataLink.actions.On<GameObject>("Event_SaveParty_Close", new FC.Action<GameObject>(this.Close));
		this.savePartyDataLink.actions.On<GameObject>("Event_SaveParty_Save", new FC.Action<GameObject>(this.Save));
		this.savePartyDataLink.actions.On<GameObject>("Event_SaveParty_Load", new FC.Action<GameObject>(this.Load));
		this.savePartyDataLink.actions.On<DeckOptionItemDataLink>("Event_EditDeckOptionItemName", new FC.Action<DeckOptionItemDataLink>(this.EditDeckName));
		this.savePartyDataLink.actions.On<string, int>("Event_EditDeckOptionItemSubmitName", new FC.Action<string, int>(this.SubmitDeckName));
		this.savePartyDataLink.actions.On<GameObject>("Event_OnClickDeckOptionItem", new FC.Action<GameObject>(this.SelectDeck));
		// Passing null starts with no selection, so Load and Save stay disabled until a slot is
		// clicked.
		this.savePartyDataLink.SetOptionItemsState(null, new UIEventListener.VoidDelegate(this.ShowBuyPanel));
	}

	protected override void OnLeave()
	{
		this.UnRegisterDataStore();
		base.ClearScreens();
	}

	/// <summary>
	/// Returning true marks the event as handled. While the screen is hidden, every event is left
	/// to other states.
	/// </summary>
	public override bool OnNetEvent(string id, JToken data)
	{
		if (!base.isShow)
		{
			return false;
		}
		if (string.Equals(id, "addNewDeckArchivesSlots"))
		{
			DeckProxy.GetInstance().InitDeckProfile();
			// The same object is set again so its bindings re-read the computed properties, and
			// the tip count and option list pick up the new slot.
			GameState.GetDataStore("DataStore_SaveParty").SetValue(string.Empty, this.savePartyData);
			return true;
		}
		if (string.Equals(id, "setDeck"))
		{
			// Clears the cached party data for the current type, then lets the base class run the
			// pending SaveDeck callback and report whether the event was handled.
			PartyUtil.ClearData(DeckProxy.GetInstance().GetCurPartyType());
			return base.DoSaveDeckCallBack();
		}
		return false;
	}

	private void Close(GameObject obj)
	{
		base.SaveDeck(new GameStateBaseParty.SaveDeckCallBack(this.GoToParty));
	}

	private void Save(GameObject obj)
	{
		if (this.savePartyDataLink.selectedOption == null)
		{
			return;
		}
		DeckProxy.GetInstance().UpdateProfile(this.savePartyDataLink.selectedOption.GetIndex());
		base.SaveDeck(new GameStateBaseParty.SaveDeckCallBack(this.GoToParty));
	}

	private void Load(GameObject obj)
	{
		if (this.savePartyDataLink.selectedOption == null)
		{
			return;
		}
		DeckProxy.GetInstance().UseProfile(this.savePartyDataLink.selectedOption.GetIndex());
		// Enters MainParty with a parameter instead of null, so its OnEnter uses this parameter
		// rather than building a default.
		GameState.GotoState("MainParty", new GameStateBaseParty.PartyParam(false), false);
	}

	private void SelectDeck(GameObject obj)
	{
		DeckOptionItemDataLink option = obj.GetComponent<DeckOptionItemDataLink>();
		this.savePartyDataLink.SetOptionItemsState(option, new UIEventListener.VoidDelegate(this.ShowBuyPanel));
	}

	private void EditDeckName(DeckOptionItemDataLink dataLink)
	{
		if (dataLink != null)
		{
			dataLink.OnEditName();
		}
	}

	/// <summary>
	/// An index above the option count or above the owned profile count is ignored. Otherwise the
	/// option is renamed and the store is republished so the list shows the new name.
	/// </summary>
	private void SubmitDeckName(string text, int index)
	{
		if (index > this.savePartyData.options.Count || index > DeckProxy.GetInstance().deckProfile.nProfile)
		{
			return;
		}
		DeckProfileOption deckProfileOption = this.savePartyData.options[index];
		deckProfileOption.name = text;
		GameState.GetDataStore("DataStore_SaveParty").SetValue(string.Empty, this.savePartyData);
	}

	/// <summary>
	/// Asks for confirmation before requesting an extra profile slot. The reply arrives under the
	/// same id in OnNetEvent.
	/// </summary>
	private void ShowBuyPanel(GameObject obj)
	{
		string info = StringUtil.GetString("common.add.info", new object[0]);
		ConfirmDialogeData data = new ConfirmDialogeData(info, "Tip", ConfirmDialogeData.ButtonFlag.Both, delegate(bool yes)
		{
			if (yes)
			{
				Request request = GameState.GetRequest("addNewDeckArchivesSlots");
				request.AddData("partyType", (int)DeckProxy.GetInstance().GetCurPartyType());
				GameState.SendRequest(request, null);
				FC.Debug.Log("yes ", new object[0]);
			}
			else
			{
				FC.Debug.Log("no ", new object[0]);
			}
		});
		GameState.PushState("confirmDialoge", data);
	}

	public const string StateName = "SaveParty";

	public const string DataStore_SaveParty = "DataStore_SaveParty";

	private SavePartyData savePartyData;

	private SavePartyDataLink savePartyDataLink;
}
