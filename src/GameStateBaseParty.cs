using FC.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.State;
using FC.UI;
using View;

public class GameStateBaseParty : GameState
{
	#region Data Field
	//UI
	protected UIScreen party;
	
	/// <summary>
	/// The SaveDeckCallBack. just one be pushed..
	/// two states can use this class at the same time..
	/// </summary>
	public delegate void SaveDeckCallBack();
	protected SaveDeckCallBack saveDeckCallBack;
	#endregion
	
	#region abstract methods implement.
	public override string id 
	{ 
		get {return string.Empty;}
	}
	
	public override void Initialize()
	{

	}

	/// <summary>
	/// Registers the data store.
	/// this func wish to call once!//maybe more times‾
	/// </summary>
	protected virtual void RegisterDataStore()
	{
	}

	/// <summary>
	/// Unregisters the data store.
	/// </summary>
	protected virtual void UnRegisterDataStore()
	{
	}

	/// <summary>
	/// Inits the data store.
	/// each time the state enter ,it will call..
	/// </summary>
	protected virtual void InitDataStore()
	{
	}

	/// <summary>
	/// Inits the screen datalink parts!
	/// </summary>
	/// <param name="screen">Screen.</param>
	protected virtual void InitScreen(UIScreen screen)
	{
	}
	
	/// <summary>
	/// This func will be called once when the state entered!  
	/// </summary>
	/// <param name="data">Data.</param>
	protected override void OnEnter (object data)
	{
	}

	/// <summary>
	/// This func will be called before OnShow();
	/// </summary>
	protected override void OnShow ()
	{
		ActiveState("Background", "Art/Common/background/common_bg", true);
		DisableState("ChatDialoge");
	}
	
	protected override void OnPaused ()
	{
		DisableState("menu");
	}
	#endregion
	
	#region NetWork Event!
	
	public override bool OnNetEvent (string id, JToken data)
	{
		// Events arriving while this state is hidden are not handled here.
		if(!isShow)
		{
			return false;
		}

		switch(id)
		{
			case "setDeck":
				// The lookups are rebuilt after the server confirms the save, before the callback
				// reads them.
				DeckProxy.GetInstance().GetDeckTableData().UpdateItemList();
				PartyUtil.ClearData(DeckProxy.GetInstance().GetCurPartyType());
				return DoSaveDeckCallBack();
			default:
			return false;
		}
	}
	
	/// <summary>
	/// Save deck call back state enable ,call-backed.
	/// </summary>
	/// <returns><c>true</c>, if save deck call back was done, <c>false</c> otherwise.</returns>
	protected bool DoSaveDeckCallBack()
	{
		if(isShow)
		{
			// Assumes SaveDeck set the callback; a null callback would throw here.
			saveDeckCallBack();
			return true;
		}
		return false;
	}

	public void SaveDeck(SaveDeckCallBack callBack)
	{
		var request = GetRequest("setDeck");

		// Only one callback is kept, so a second SaveDeck before the reply replaces the first.
		saveDeckCallBack = callBack;

		switch(DeckProxy.GetInstance().SaveCurDeck(request))
		{
		case DeckProxy.SaveDeckInfo.NothingChange:
			// With nothing changed no request is sent and the callback runs at once.
			saveDeckCallBack();
			break;
		case DeckProxy.SaveDeckInfo.Suc:
			// In offline tutorial mode a local message stands in for the server request.
			if(GameStateFTE.IsOfflineFte)
			{
				GameStateFTE.EmitFTEMsgs(1, 210);
			}
			else
			{
				SendRequest(request);
			}
			break;
		// Cost over the limit shows a dialog and the callback is never called.
		case DeckProxy.SaveDeckInfo.CostLess:
		{
			SoundHelper.PlaySFX("UI/Error", 1);
			var tip = StringUtil.GetString("deck.saveTip.exceed");
			var confirmData = new ConfirmDialogeData(tip,
			                                         "Tip",
			                                         ConfirmDialogeData.ButtonFlag.OK);

			PushState("confirmDialoge",confirmData);
			break;
		}
		case DeckProxy.SaveDeckInfo.Error:
		{
			SoundHelper.PlaySFX("UI/Error", 1);
			var tip = StringUtil.GetString("error.10015");
			var confirmData = new ConfirmDialogeData(tip,"",ConfirmDialogeData.ButtonFlag.OK);
			PushState("confirmDialoge",confirmData);
			break;
		}
		default:
			break;
		}
	}
	
	#endregion

	protected void GotoChrome(){
		GotoState("chrome", null, true);
	}

	protected void GoToParty()
	{
		GotoState("MainParty", null, false);
	}

	/// <summary>
	/// The paramter to send to DeckState.
	/// </summary>
	public class PartyParam
	{
		public DeckProxy.PartyType curPartyType;
		public bool resetData = true;
		
		public PartyParam(bool reset,DeckProxy.PartyType type)
		{
			resetData = reset;
			curPartyType = type;
		}
		
		public PartyParam()
		{
		}

		public PartyParam(bool reset)
		{
			resetData = reset;
		}
		
		public PartyParam(DeckProxy.PartyType type)
		{
			curPartyType = type;
		}
	}
}
