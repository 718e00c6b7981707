/*
 * Shows the outcome of an enhance. OnEnter registers the "DataStoreEnhanceResult" store and stores
 * the EnhanceResultData it is given through the resultData setter, which also publishes it. It
 * then binds the screen to that store and sets a menu whose only item is back. When the new card
 * has reached its maxLevel, the rating dialog opens. OnLeave clears the screens and deletes the
 * store.
 */
using FC;
using FC.Net;
using FC.Scene;
using FC.State;
using FC.UI;
using UnityEngine;
public class GameStateEnhanceResult : GameState
{
	public class EnhanceResultData
	{
		public DeckItemVO newCard;

		public DeckItemVO oldCard;

		public int selectedCardsCount;

		/// <summary>
		/// Progress of the new card as a whole percent: exp 45 of EXP 90 gives 50. It is 0 when
		/// there is no new card.
		/// </summary>
		public int exp
		{
			get
			{
				if (newCard != null)
				{
					return newCard.exp * 100 / newCard.EXP;
				}
				return 0;
			}
		}

		public EnhanceResultData()
		{
		}

		public EnhanceResultData(DeckItemVO newData, DeckItemVO oldData)
		{
			newCard = newData;
			oldCard = oldData;
		}
	}

	public const string StateName = "enhanceResult";

	public const string DataStore_EnhanceResult = "DataStoreEnhanceResult";

	private EnhanceResultData resultData_;

	public override string id
	{
		get
		{
			return "enhanceResult";
		}
	}

	public EnhanceResultData resultData
	{
		get
		{
			return resultData_;
		}
		// Every assignment is also published to the store, so the linked screen shows the new
		// value.
		set
		{
			resultData_ = value;
			GameState.GetDataStore("DataStoreEnhanceResult").SetValue(string.Empty, resultData_);
		}
	}

	private void RegisterDataStore()
	{
		CreateDataStoreClass<EnhanceResultData>("DataStoreEnhanceResult");
	}

	private void UnRegisterDataStore()
	{
		DeleteDataStore("DataStoreEnhanceResult");
	}

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected override void OnEnter(object data)
	{
		base.OnEnter(data);
		RegisterDataStore();
		UIScreen screen = CreateScreen("enhanceResult");
		if (data is EnhanceResultData)
		{
			// Set only when the data is an EnhanceResultData. Otherwise the field keeps whatever
			// it held before.
			resultData = (data as EnhanceResultData);
		}
		EnhanceResultDataLink.DataLink(screen, "DataStoreEnhanceResult");
		SetMenuAndBg();
		PushScreen(screen, 10);
		ShowAppIRater();
	}

	protected override void OnLeave()
	{
		ClearScreens();
		UnRegisterDataStore();
	}

	public override void OnUpdate()
	{
	}

	protected override void OnContinued(string prevID)
	{
		// Re-applies the menu and background, so returning here from another state restores them.
		SetMenuAndBg();
	}

	private void SetMenuAndBg()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("back", "sidebar.common.back", "GotoEnhanceCard");
		menuData.bShowBuyGems = false;
		GameState.ActiveState("menu", menuData);
		GameState.ActiveState("Background", "Art/Common/background/common_bg");
	}

	private void ShowAppIRater()
	{
		// The rating dialog opens only when the enhanced card's level equals its maxLevel.
		if (resultData != null && resultData.newCard != null && resultData.newCard.level == resultData.newCard.maxLevel)
		{
			GameStateRate gameStateRate = GetState("AppIRater") as GameStateRate;
			gameStateRate.OpenAppIRaterDlg();
		}
	}
}
