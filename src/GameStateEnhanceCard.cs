/*
 * Runs the card-enhance screen. The player drops one base card and up to eight sacrifice cards,
 * sees a preview of the result, and sends an enhance request. OnEnter registers three data stores
 * and fills them through InitDataStore. It then binds the pool list, the selected list and the
 * base-card panel to drag and drop handlers. Drops go through SelectCard, AbandonedCard and
 * AbandonedBaseCard, which move cards between sacrificeCards and selectedCards with UpdateData and
 * then rebuild the preview with UpdateEnhanceDetailInfo. A "cardEnhance" net event hands the old
 * and new card to the animation state, and OnLeave deletes the stores.
 */
using System;
using System.Collections.Generic;
using FC;
using FC.Net;
using Newtonsoft.Json.Linq;
using FC.Scene;
using FC.State;
using FC.UI;
using UnityEngine;
using Object = UnityEngine.Object;
public class GameStateEnhanceCard : GameStateUpgradeBaseState
{
	/// <summary>
	/// Outcome of SelectCard. OnDropSacrificeCards plays the place sound on success, nothing on
	/// ignored, and the error sound on maxLevel or deckFull.
	/// </summary>
	private enum eSelectCardResult
	{
		success, 
		ignored, 
		maxLevel, 
		deckFull
	}

	public const string StateName = "enhanceCard";

	public const string DataStore_SelectedCards = "DataStoreSelectedCards";

	public const string DataStore_EnhanceDetail = "DataStoreEnhanceDetail";

	private DeckItemVO baseCard;

	/// <summary>
	/// The limit on selected cards. The check in SelectCard and the background grid use the literal
	/// 8, which has the same value.
	/// </summary>
	protected const int maxCount = 8;

	/// <summary>
	/// Sacrifice cards chosen for the current base card. UpdateData republishes this list to the
	/// "DataStoreSelectedCards" store after every change.
	/// </summary>
	private DataList<DeckItemVO> selectedCards = new DataList<DeckItemVO>();

	/// <summary>
	/// The preview shown in the base-card panel. Each UpdateEnhanceDetailInfo call rewrites it and
	/// pushes it to the detail store.
	/// </summary>
	private EnhanceCardDetail enhanceCardDetail = new EnhanceCardDetail();

	private UISpriteSliced enhanceButton;

	private static Dictionary<string, int> ku;

	public override string id
	{
		get
		{
			return "enhanceCard";
		}
	}

	public override void Initialize()
	{
	}

	protected override void RegisterDataStore()
	{
		base.RegisterDataStore();
		CreateDataStoreClass<DataList<DeckItemVO>>("DataStoreSelectedCards");
		CreateDataStoreClass<DataList<DeckItemVO>>("DataStoreSacrificeCards");
		CreateDataStoreClass<EnhanceCardDetail>("DataStoreEnhanceDetail");
	}

	protected override void UnRegisterDataStore()
	{
		base.UnRegisterDataStore();
		DeleteDataStore("DataStoreSelectedCards");
		DeleteDataStore("DataStoreSacrificeCards");
		DeleteDataStore("DataStoreEnhanceDetail");
	}

	/// <summary>
	/// Resets to the state with no base card. It clears both lists, blanks the preview and fills
	/// the pool with every card, including cards in a deck, unlike GetSacrificeCards.
	/// AbandonedBaseCard also calls this to reset the screen.
	/// </summary>
	protected override void InitDataStore()
	{
		base.InitDataStore();
		allData = PartyUtil.allCardsDictionary;
		// Clearing through UpdateData rather than directly also publishes the empty list to its
		// data store.
		UpdateData(selectedCards, ListOption.CLEAR);
		UpdateData(sacrificeCards, ListOption.CLEAR);
		baseCard = null;
		UpdateEnhanceDetailInfo(baseCard);
		sacrificeCards.list = GetAllCards();
		if (string.IsNullOrEmpty(prop))
		{
			SetSacrificeCards(prop_default, true);
		}
		else
		{
			SetSacrificeCards(prop, desc);
		}
	}

	protected override void OnEnter(object data)
	{
		base.OnEnter(data);
		// The stores are registered and filled before the list links below bind to them by name.
		RegisterDataStore();
		InitDataStore();
		UIScreen screen = CreateScreen("enhanceCard");
		UINode cardList = screen.GetUINode("CardList");
		// The pool list reacts to the X-suffixed drag and drop events, while the selected list and
		// the base panel use the plain ones, so each area gets its own handlers.
		UICustomListLink cardListLink = UICustomListLink.Link<UIDataLinkPortrait>(cardList, "DataStoreSacrificeCards", "list");
		cardListLink.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
		cardListLink.actions.On<GameObject>("Event_OnDragXStartCard", OnDragStartSacrificeCards);
		cardListLink.actions.On<GameObject>("Event_OnDropXCard", OnDropSacrificeCards);
		UIScrollBar uIScrollBar = screen.GetUINode("uiCardListScrollBar") as UIScrollBar;
		uIScrollBar.SetDocumentTarget(cardList);
		UINode selectedCardList = screen.GetUINode("EnhanceCard_SelectedCardList");
		UICustomListLink selectedCardListLink = UICustomListLink.Link<UIDataLinkPortrait>(selectedCardList, "DataStoreSelectedCards", "list");
		selectedCardListLink.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
		selectedCardListLink.actions.On<GameObject>("Event_OnDragStartCard", OnDragStartSelectedCards);
		selectedCardListLink.actions.On<GameObject>("Event_OnDropCard", OnDropSelectedCards);
		UILabel uILabel = screen.GetUINode("EnhanceCard_LvTip") as UILabel;
		uILabel.SetData(StringUtil.GetString("upgrade.enhance.lv"));
		UIGrid uIGrid = screen.GetUINode("cardBgGrid") as UIGrid;
		if (uIGrid != null)
		{
			// Eight background slots, one per selectable sacrifice card.
			uIGrid.count = 8;
		}
		EnhanceDetailDataLink obj = EnhanceDetailDataLink.DataLink(screen, "DataStoreEnhanceDetail");
		obj.actions.On<GameObject>("Event_OnClickCard", ShowCardDetail);
		obj.actions.On<GameObject>("Event_OnDragStartCard", OnDragStartBaseCards);
		obj.actions.On<GameObject>("Event_OnDropCard", OnDropBaseCards);
		enhanceButton = (screen.GetUINode("EnhanceCard_Enhance") as UISpriteSliced);
		UIEventListener.Get(enhanceButton.gameObject).onClick = Enhance;
		InitScreen(screen);
		// The button starts disabled. Only a base card plus at least one sacrifice enables it.
		SetButtonEnable(enhanceButton, false);
		PushScreen(screen, 10);
	}

	protected override void OnShow()
	{
		GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
		menuData.AddMenuItem("sort", "sidebar.upgrade.sort", string.Empty, Sort, false, false, false);
		menuData.AddMenuItem("evolve", "sidebar.upgrade.evolve", string.Empty, PushEvolve, false, false, false);
		menuData.AddMenuItem("sell", "sidebar.upgrade.sell", string.Empty, PushSell, false, false, false);
		menuData.AddMenuItem("back", "sidebar.common.back", string.Empty, Back, false, false, false);
		menuData.bShowBuyGems = true;
		GameState.ActiveState("menu", menuData);
		GameState.ActiveState("Background", "Art/Common/background/common_bg");
		base.OnShow();
	}

	/// <summary>
	/// Has three cases. With a card and sacrifices, each field shows the current value plus a green
	/// gain taken from gds_CalcEnhancedPreview, the cost comes from gds_CalcEnhanceCost, and
	/// mainInfo becomes the preview card. With a base card but no sacrifices, it shows plain
	/// current values and gold -1. Otherwise the strings are empty and exp and gold are -1.
	/// </summary>
	private void UpdateEnhanceDetailInfo(DeckItemVO vo)
	{
		enhanceCardDetail.mainInfo = vo;
		if (enhanceCardDetail.mainInfo != null && selectedCards != null && selectedCards.list.Count > 0)
		{
			DeckItemVO deckItemVO = GDSUtil.gds_CalcEnhancedPreview(baseCard, selectedCards.list);
			// Example: base level 10 and preview level 13 give "[FFFFFF]10[-][00FF00]          +
			// 3", which is the current value in white and the gain in green.
			enhanceCardDetail.enhanceLv = "[FFFFFF]" + baseCard.level + "[-][00FF00]          + " + (deckItemVO.level - baseCard.level);
			enhanceCardDetail.enhanceHp = "[FFFFFF]" + baseCard.HP + "[-][00FF00]+" + (deckItemVO.HP - baseCard.HP);
			enhanceCardDetail.enhanceAtk = "[FFFFFF]" + baseCard.ATK + "[-][00FF00]+" + (deckItemVO.ATK - baseCard.ATK);
			if (deckItemVO.EXP == 0)
			{
				enhanceCardDetail.enhanceExp = 0;
			}
			else
			{
				// Progress as a whole percent: exp 30 of EXP 120 gives 25. The EXP == 0 branch
				// avoids dividing by zero.
				enhanceCardDetail.enhanceExp = deckItemVO.exp * 100 / deckItemVO.EXP;
			}
			enhanceCardDetail.enhanceGold = GDSUtil.gds_CalcEnhanceCost(baseCard, selectedCards.list);
			enhanceCardDetail.mainInfo = deckItemVO;
		}
		else if (baseCard != null && selectedCards != null && selectedCards.list.Count == 0)
		{
			enhanceCardDetail.enhanceLv = baseCard.level.ToString();
			enhanceCardDetail.enhanceHp = baseCard.HP.ToString();
			enhanceCardDetail.enhanceAtk = baseCard.ATK.ToString();
			if (baseCard.EXP == 0)
			{
				enhanceCardDetail.enhanceExp = 0;
			}
			else
			{
				enhanceCardDetail.enhanceExp = baseCard.exp * 100 / baseCard.EXP;
			}
			// Gold is -1 here and in the empty case, that is, whenever no sacrifices are chosen.
			enhanceCardDetail.enhanceGold = -1;
		}
		else
		{
			enhanceCardDetail.enhanceLv = string.Empty;
			enhanceCardDetail.enhanceHp = string.Empty;
			enhanceCardDetail.enhanceAtk = string.Empty;
			enhanceCardDetail.enhanceExp = -1;
			enhanceCardDetail.enhanceGold = -1;
		}
		GameState.GetDataStore(DataStore_EnhanceDetail).SetValue(string.Empty, enhanceCardDetail);
	}

	/// <summary>
	/// ADD inserts vo only if no entry with the same gid exists. DELETE removes the list's own
	/// entry found by gid, not the object passed in. CLEAR ignores vo. A null list returns before
	/// anything is published. Afterwards selectedCards is pushed to its store, while sacrificeCards
	/// goes through SetSacrificeCards again.
	/// </summary>
	private void UpdateData(DataList<DeckItemVO> list, ListOption option, DeckItemVO vo = null)
	{
		DeckItemVO deckItemVO = null;
		if (list == null)
		{
			return;
		}
		if (vo != null)
		{
			deckItemVO = GetDeckItemVO(list, vo.gid);
		}
		switch (option)
		{
		case ListOption.ADD:
			if (deckItemVO == null)
			{
				list.Add(vo);
			}
			break;
		case ListOption.DELETE:
			if (deckItemVO != null)
			{
				list.Delete(deckItemVO);
			}
			break;
		case ListOption.CLEAR:
			list.Clear();
			break;
		}
		if (list == selectedCards)
		{
			GameState.GetDataStore(DataStore_SelectedCards).SetValue(string.Empty, selectedCards);
			return;
		}
		if (list == sacrificeCards)
		{
			if (string.IsNullOrEmpty(prop))
			{
				SetSacrificeCards(prop_default, false);
			}
			else
			{
				SetSacrificeCards(prop, desc);
			}
		}
	}

	/// <summary>
	/// Does nothing without a base card and at least one sacrifice. It sends the base gid as
	/// "enhanced" and the sacrifice gids as "enhancer". In offline FTE mode it emits FTE messages
	/// and sends no request. The reply is handled in OnNetEvent.
	/// </summary>
	private void Enhance(GameObject obj)
	{
		if (baseCard == null || selectedCards.list == null || selectedCards.list.Count <= 0)
		{
			return;
		}
		SoundHelper.PlaySFX("UI/Enhance/Button");
		List<int> list = new List<int>();
		foreach (DeckItemVO item in selectedCards.list)
		{
			list.Add(item.gid);
		}
		if (GameStateFTE.IsOfflineFte)
		{
			GameStateFTE.EmitFTEMsgs(1, 250);
			return;
		}
		Request request = GameState.GetRequest("enhanceCard");
		request.AddData("enhanced", baseCard.gid);
		request.AddData("enhancer", IntArrayToStr(list));
		GameState.SendRequest(request);
	}

	/// <summary>
	/// Joins the values with commas: [3, 17, 42] gives "3,17,42". An empty list gives an empty
	/// string.
	/// </summary>
	public string IntArrayToStr(List<int> arr)
	{
		string text = string.Empty;
		int i = 0;
		for (int count = arr.Count; i < count; i++)
		{
			text += arr[i];
			if (i != count - 1)
			{
				text += ",";
			}
		}
		return text;
	}

	protected override void OnLeave()
	{
		UnRegisterDataStore();
		ClearScreens();
		base.OnLeave();
	}

	public override void OnUpdate()
	{
	}

	/// <summary>
	/// Returns false only for ids other than "cardEnhance", so other handlers can take those. For
	/// that id it returns true even when a card is missing, in which case the state does not
	/// change.
	/// </summary>
	public override bool OnNetEvent(string id, JToken data)
	{
		if (id != "cardEnhance")
		{
			return false;
		}
		JObject jObject = data as JObject;
		DeckItemVO newCard = null;
		DeckItemVO oldCard = null;
		if (jObject.Property("newCard") != null)
		{
			JToken newCardData;
			if (!jObject.TryGetValue("newCard", out newCardData))
			{
				return true;
			}
			newCard = JSON.ParseObject<DeckItemVO>(newCardData.ToString());
		}
		if (jObject.Property("oldCard") != null)
		{
			JToken oldCardData;
			if (!jObject.TryGetValue("oldCard", out oldCardData))
			{
				return true;
			}
			oldCard = JSON.ParseObject<DeckItemVO>(oldCardData.ToString());
		}
		if (newCard != null && oldCard != null)
		{
			GameStateEnhanceResult.EnhanceResultData enhanceResultData = new GameStateEnhanceResult.EnhanceResultData(newCard, oldCard);
			// The number of sacrifices is passed along with the two cards to the animation state.
			enhanceResultData.selectedCardsCount = selectedCards.list.Count;
			GameState.GotoState("enhanceAnimation", enhanceResultData, false);
		}
		return true;
	}

	/// <summary>
	/// Acts only when InCollision() is false, the opposite of SelectCard. It then does a full
	/// InitDataStore reset, which drops the base card and every selected card.
	/// </summary>
	private void AbandonedBaseCard(GameObject obj)
	{
		if (!InCollision())
		{
			InitDataStore();
			SetButtonEnable(enhanceButton, false);
		}
	}

	/// <summary>
	/// Returns a sacrifice to the pool and removes it from the selection. It then rebuilds the
	/// preview from baseCard and re-checks whether the button may stay enabled.
	/// </summary>
	private void AbandonedCard(GameObject obj)
	{
		if (!InCollision())
		{
			DeckItemVO vo = UIEventListener.Get(obj).parameter as DeckItemVO;
			UpdateData(sacrificeCards, ListOption.ADD, vo);
			UpdateData(selectedCards, ListOption.DELETE, vo);
			UpdateEnhanceDetailInfo(baseCard);
			if (baseCard != null && selectedCards.list != null && selectedCards.list.Count > 0)
			{
				SetButtonEnable(enhanceButton, true);
			}
			else
			{
				SetButtonEnable(enhanceButton, false);
			}
		}
	}

	/// <summary>
	/// Acts only when InCollision() is true. With no base card yet, the dropped card becomes the
	/// base unless it is already at maxLevel, and the pool is rebuilt. With a base card, the drop
	/// adds a sacrifice. That is refused when eight are already chosen or when gds_CanEnhanced
	/// rejects the current selection.
	/// </summary>
	private eSelectCardResult SelectCard(GameObject obj)
	{
		if (InCollision())
		{
			DeckItemVO deckItemVO = UIEventListener.Get(obj).parameter as DeckItemVO;
			if (baseCard == null)
			{
				if (deckItemVO.level == deckItemVO.maxLevel)
				{
					string text = StringUtil.GetString("enhance.level.max");
					ConfirmDialogeData param = new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
					GameState.PushState("confirmDialoge", param);
					return eSelectCardResult.maxLevel;
				}
				// Any previous selection is dropped before the new base card is set.
				UpdateData(selectedCards, ListOption.CLEAR);
				baseCard = deckItemVO;
				UpdateEnhanceDetailInfo(baseCard);
				// The pool now leaves out deck cards and the base card itself.
				sacrificeCards.list = GetSacrificeCards();
				if (string.IsNullOrEmpty(prop))
				{
					SetSacrificeCards(prop_default, false);
				}
				else
				{
					SetSacrificeCards(prop, desc);
				}
			}
			else
			{
				if (selectedCards != null && selectedCards.list != null)
				{
					if (selectedCards.list.Count >= 8)
					{
						string text = StringUtil.GetString("deck.editTip.full");
						ConfirmDialogeData param = new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
						GameState.PushState("confirmDialoge", param);
						return eSelectCardResult.deckFull;
					}
					if (!GDSUtil.gds_CanEnhanced(baseCard, selectedCards.list))
					{
						string text = StringUtil.GetString("enhance.level.max");
						ConfirmDialogeData param = new ConfirmDialogeData(text, string.Empty, ConfirmDialogeData.ButtonFlag.OK);
						GameState.PushState("confirmDialoge", param);
						return eSelectCardResult.maxLevel;
					}
				}
				UpdateData(selectedCards, ListOption.ADD, deckItemVO);
				UpdateData(sacrificeCards, ListOption.DELETE, deckItemVO);
				UpdateEnhanceDetailInfo(enhanceCardDetail.mainInfo);
				if (baseCard != null && selectedCards.list != null && selectedCards.list.Count > 0)
				{
					// This branch only ever enables the button. Disabling happens in AbandonedCard
					// and AbandonedBaseCard.
					SetButtonEnable(enhanceButton, true);
				}
			}
			return eSelectCardResult.success;
		}
		return eSelectCardResult.ignored;
	}

	private void OnDragStartSacrificeCards(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Piece/PickUp");
		SetCursor(obj);
	}

	private void OnDropSacrificeCards(GameObject obj)
	{
		eSelectCardResult eSelectCardResult = SelectCard(obj);
		if (eSelectCardResult == eSelectCardResult.success)
		{
			SoundHelper.PlaySFX("UI/Piece/Place");
			// The FTE message is sent only after a successful selection.
			SendEvent("FTE_Event_Msg", "DropToEnhance");
		}
		else if (eSelectCardResult != eSelectCardResult.ignored)
		{
			SoundHelper.PlaySFX("UI/Error");
		}
		ClearCursor(obj);
	}

	private void OnDragStartSelectedCards(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Piece/PickUp");
		SetCursor(obj);
	}

	private void OnDropSelectedCards(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Piece/Place");
		AbandonedCard(obj);
		ClearCursor(obj);
		SendEvent("FTE_Event_Msg", "FinishDrag");
	}

	private void OnDragStartBaseCards(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Piece/PickUp");
		SetCursor(obj);
	}

	private void OnDropBaseCards(GameObject obj)
	{
		SoundHelper.PlaySFX("UI/Piece/Place");
		AbandonedBaseCard(obj);
		ClearCursor(obj);
		SendEvent("FTE_Event_Msg", "DragToList");
	}

	/// <summary>
	/// Cards from allData that are in no deck and are not the current base card. Before a base card
	/// is chosen, only the deck test applies.
	/// </summary>
	private List<DeckItemVO> GetSacrificeCards()
	{
		List<DeckItemVO> list = new List<DeckItemVO>();
		foreach (KeyValuePair<int, DeckItemVO> allDatum in allData)
		{
			if (!PartyUtil.InAnyDeck(allDatum.Key) && (baseCard == null || allDatum.Key != baseCard.gid))
			{
				list.Add(allDatum.Value);
			}
		}
		return list;
	}

	/// <summary>
	/// Every known card, whatever its deck membership. InitDataStore uses this before a base card
	/// is chosen.
	/// </summary>
	private List<DeckItemVO> GetAllCards()
	{
		List<DeckItemVO> list = new List<DeckItemVO>();
		foreach (KeyValuePair<int, DeckItemVO> allDatum in allData)
		{
			list.Add(allDatum.Value);
		}
		return list;
	}
}
