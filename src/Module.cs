/*
 * Maps module name strings to navigation actions. Goto switches on the name and parses an optional
 * "Prefix_N" string argument to pick a tab, offer, party or package. It stores that choice in a
 * static field of the target state, then opens a state or sends a request. It returns true for
 * every name it handles and false for any other. Several cases take a different path while
 * GameStateFTE.IsInFte is set.
 */
using System.Linq;
using FC.Net;
using FC.State;
using UnityEngine;

public static class Module
{
    /// <summary>
    /// guide metch with logic
    /// </summary>
    public const string Summon = "summon";
    public const string MiniGame = "miniGame";
    public const string Chrome = "chrome";
    public const string Upgrade = "upgrade";
    public const string sellCard = "sellCard";
    public const string evolveCard = "evolveCard";
    public const string enhanceCard = "enhanceCard";
    public const string Language = "Language";
    public const string playeraddpoint = "playeraddpoint";
    public const string MainParty = "MainParty";
    public const string SaveParty = "SaveParty";
    public const string help = "help";
    public const string Shop = "shop";
    public const string Setting = "Settings";
    public const string mailbox = "mail";
    public const string payment = "payment";
    public const string GuildShop = "guildshop";
    public const string arena = "arenaLobby";
    public const string Guild = "Guild";
    public const string EditParty = "EditParty";
    public const string Quest = "questmain";
    public const string CityEvent = "cityevent";
    public const string BeginnerOffer = "BeginnerOffer";
    public const string offerTool = "offertool";
    public const string Tournament = "Tournament";

    public static bool Goto(string name, object obj = null)
    {
        switch (name)
        {
            case MiniGame:
                // Here obj should be a string; a null or non-string obj leaves miniNum at 0.
                string miniGameStr = obj as string;
                string miniGameStrPre = "MiniGame_";
                string miniID = miniGameStr != null ? miniGameStr.Replace(miniGameStrPre, string.Empty) : string.Empty;
                int miniNum = 0;
                // TryParse writes 0 on failure, so "MiniGame_x" opens mini game 0.
                int.TryParse(miniID, out miniNum);
                GameStateMiniGame.OpenMiniGame(miniNum);
                return true;

            case Quest:
                string cityNameStr = "cityName_";
                string cityLevelStr = "city_";
                string cityListStr = "cityList_";

                string questStr = obj as string;
                if (questStr != null)
                {
                    // The prefixes are tested in order and only the first match sets its field.
                    // For example, "city_5" sets cityLevel to "5".
                    if (questStr.Contains(cityNameStr))
                    {
                        QuestMainState.cityName = questStr.Replace(cityNameStr, string.Empty);
                    }
                    else if (questStr.Contains(cityLevelStr))
                    {
                        QuestMainState.cityLevel = questStr.Replace(cityLevelStr, string.Empty);
                    }
                    else if (questStr.Contains(cityListStr))
                    {
                        QuestMainState.cityList = questStr.Replace(cityListStr, string.Empty);
                    }

                }

                // Outside FTE the quest state is reached through GameStateDownload with the guild
                // crest path. During FTE it is entered directly.
                if (!GameStateFTE.IsInFte)
                    GameStateDownload.GotoState(Quest, null, GuildCrestUtil.GetGuildCrestOtaPath(), true);
                else
                    FC.Facade.Instance.stateManager.GotoState(Quest, true);
                
                return true;

            case Summon:
                string gachaStr = "Gacha_";
                string curGachaStr = obj as string;
                int curGachaindex = 0;
                if (obj != null)
                {
                    // For example, "Gacha_2" sets GameStateSummon.select to 2. The request
                    // callbacks below are empty.
                    string gachaID = curGachaStr.Replace(gachaStr, string.Empty);
                    int.TryParse(gachaID, out curGachaindex);
                }

                GameStateSummon.select = curGachaindex;


                if (GameStateFTE.IsInFte)
                {
                    GameStateFTE.EmitFTEMsgs(1, 200);
                }
                else
                {
                    var request9 = FC.Facade.Instance.GetRequest("getGachaNew");
                    FC.Facade.Instance.SendRequest(request9, (response) =>
                    {

                    });
                }

                return true;
            case Chrome:
                FC.Facade.Instance.stateManager.GotoState(Chrome, null, true);
                return true;
            case Upgrade:
                // Upgrade opens the enhanceCard state.
                FC.Facade.Instance.stateManager.GotoState(enhanceCard, null, false);
                return true;
            case sellCard:
                FC.Facade.Instance.stateManager.GotoState(sellCard, null, false);
                return true;
            case evolveCard:
                FC.Facade.Instance.stateManager.GotoState(evolveCard, null, false);
                return true;
            case enhanceCard:
                FC.Facade.Instance.stateManager.GotoState(enhanceCard, null, false);//控制界面切换动作;
                return true;
            case Language:
                FC.Facade.Instance.stateManager.PushState(Language, null);
                return true;
            case playeraddpoint:
                FC.Facade.Instance.stateManager.PushState(playeraddpoint, null);
                return true;
            case MainParty:
                string mainPartyStr = "MainParty_";
                string curPartyStr = obj as string;
                int curPartyindex = 0;
                if (obj != null)
                {
                    string mainPartyID = curPartyStr.Replace(mainPartyStr, string.Empty);
                    int.TryParse(mainPartyID, out curPartyindex);
                }

                // The parsed number is cast to PartyType. With no argument it is 0.
                var param = new GameStateBaseParty.PartyParam((DeckProxy.PartyType)curPartyindex);
                FC.Facade.Instance.stateManager.PushState(MainParty, param);
                return true;
            case EditParty:
                string editPartyStr = "EditParty_";
                string curEditPartyStr = obj as string;
                int editPartyidx = 0;
                if (obj != null)
                {
                    string editPartyID = curEditPartyStr.Replace(editPartyStr, string.Empty);
                    int.TryParse(editPartyID, out editPartyidx);
                }

                // The number is converted from one-based to zero-based and clamped to 0..2. For
                // example, "EditParty_1" gives 0, "EditParty_7" gives 2, and no number gives -1,
                // which becomes 0.
                editPartyidx = editPartyidx - 1;
                editPartyidx = editPartyidx < 0 ? 0 : editPartyidx;
                editPartyidx = editPartyidx > 2 ? 2 : editPartyidx;
                // When MainParty is not showing, the deck data is set up for the QUEST party type
                // before editing.
                if (!FC.Facade.Instance.stateManager.GetState(MainParty).isShow)
                {
                    DeckProxy.GetInstance().InitData(DeckProxy.PartyType.QUEST);

                }
                FC.Facade.Instance.stateManager.GotoState(EditParty, editPartyidx);
                return true;
            case SaveParty:
                FC.Facade.Instance.stateManager.GotoState(SaveParty, null, false);
                return true;
            case help:
                FC.Facade.Instance.stateManager.PushState(help, null);
                return true;
            case Shop:
                string shopStr = "Shop_";
                string curokenStr = obj as string;
                int curokenindex = 0;
                if (obj != null)
                {
                    string ShopID = curokenStr.Replace(shopStr, string.Empty);
                    int.TryParse(ShopID, out curokenindex);
                }

                GameStateShop.select = curokenindex;
 
                var request = FC.Facade.Instance.GetRequest("getItemsNew");
                FC.Facade.Instance.SendRequest(request, (response) =>
                {

                });
                
                return true;
            case Setting:
                FC.Facade.Instance.stateManager.GotoState(Setting, null, false);
                return true;
            case mailbox:
                FC.Facade.Instance.stateManager.GotoState(mailbox, true, false);
                return true;
            case payment:
                string paymentStr = "payment_";
                string paymentStrTemp = obj as string;
                int paymentType = 0;
                if (obj != null)
                {
                    string package = paymentStrTemp.Replace(paymentStr, string.Empty);
                    int.TryParse(package, out paymentType);
                    // Select is only set when an argument is given. Otherwise it keeps its
                    // previous value.
                    PaymentState.Select = paymentType;
                }

                // This request goes through apiEndPoint.Service rather than SendRequest.
                var reqPay = NetEventsFactory.CreateRequest("payouts");
                FC.Facade.Instance.apiEndPoint.Service(reqPay, (res) =>
                {

                });
                return true;
            case GuildShop:
                // GuildShop uses the same "Shop_" prefix as Shop.
                string guildShopStr = "Shop_";
                string guildShopStrTemp = obj as string;
                int shopTypeIndex = 0;
                if (obj != null)
                {
                    string shopType = guildShopStrTemp.Replace(guildShopStr, string.Empty);
                    int.TryParse(shopType, out shopTypeIndex);
                }

                GameStateGuildShop.select = shopTypeIndex;

                var request1 = NetEventsFactory.CreateRequest("getGuildShopItems");
                FC.Facade.Instance.SendRequest(request1, (response) =>
                {

                });
               
                return true;

            case arena:
                // Arena and Guild are opened through the chrome state's own methods.
                GameStateChrome gc = FC.Facade.Instance.stateManager.GetState(Chrome) as GameStateChrome;
                gc.GotoArena();

                return true;
            case Guild:
                GameStateChrome gcg = FC.Facade.Instance.stateManager.GetState(Chrome) as GameStateChrome;
                gcg.GotoGuild();

                return true;
            case BeginnerOffer:
                // Without a beginner offer this case does nothing but still returns true.
                if (GlobalInfoUtil.haveBeginOffer)
                {
                    GameStateBeginnerOffer gcoffer = FC.Facade.Instance.stateManager.GetState(BeginnerOffer) as GameStateBeginnerOffer;
                    gcoffer.ShowBeginnerOfferFreely();
                    FC.Facade.Instance.stateManager.PushState(BeginnerOffer, null);
                }
                return true;
            case CityEvent:
                // City events reuse the quest path with cityName set to "cityEvent".
                QuestMainState.cityName = "cityEvent";
                if (!GameStateFTE.IsInFte)
                    GameStateDownload.GotoState(Quest, null, GuildCrestUtil.GetGuildCrestOtaPath(), true);
                else
                    FC.Facade.Instance.stateManager.GotoState(Quest, true);
                return true;
            case offerTool:
                string offerStr = obj as string;
                // select is set only for a non-empty argument. CheckOfferInfo(false) then sends
                // with auto 0, ignoring open, but still needs haveOffer and chrome on top.
                if (!string.IsNullOrEmpty(offerStr))
                {
                    string offerToolStr = "offertool_";
                    string needStr = offerStr.Replace(offerToolStr, string.Empty);
                    int offerID = 0;
                    int.TryParse(needStr, out offerID);
                    GameStateOfferTool.select = offerID;
                }
                GameStateOfferTool.CheckOfferInfo(false);
                return true;
            case Tournament:
                string tournamentData = obj as string;
                // The tournament id is passed on as a string without being parsed. An empty
                // argument opens nothing.
                if (!string.IsNullOrEmpty(tournamentData))
                {
                    string replacePre = "Tournament_";
                    string tournamentId = tournamentData.Replace(replacePre, string.Empty);
                    GameStateTournamentReward.OpenReward(tournamentId);
                }
                return true;
        }

        // Names not matched by any case return false.
        return false;
    }

}
