/*
 * Runs the guild boss screen. On entry it creates three data stores, fills the bosses store from
 * the entry data, binds the boss list, the boss model, the drop list and the top asset counters to
 * those stores, and then pushes the screen. Each time the screen is shown it sends "getGuildBoss".
 * The reply passes through OnNetEvent, which refreshes the bosses store and, while the screen is
 * shown, runs SetDefaultData to pick a boss; SetModel then fills the model, drops, cost, hearts
 * and option button for that boss. The static bossId holds the selected boss across replies and
 * goes back to 0 on leave.
 */
using FC.State;
using FC.UI;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections;
using FC;

public class GameStateGuildSummonBoss : GameState
{
  /// <summary>
  /// StateName is also used by OnNetEvent to push this state when a "getGuildBoss" reply arrives
  /// while the state is neither on the stack nor shown.
  /// </summary>
  public const string StateName = "GuildSummonBoss";
  /// <summary>
  /// RegisterDataStore creates these store keys and UnRegisterDataStore deletes them. The list,
  /// model and drop bindings made in InitScreen look the stores up by these names.
  /// </summary>
  private const string DataStore_Bosses = "DataStore_Bosses";
  private const string DataStore_BossModel = "DataStore_BossModel";
  private const string DataStore_BossDrop = "DataStore_BossDrop";
  private UIScreen screen;
  private UIButtonSliced battleButton;
  private UIButtonSliced detailButton;
  private UILabel costCountLabel;
  private UIReference costSprite;
  private UILabel battleTipLabel;
  private UIPanel modelPanel;
  private UIScrollList bossList;
  private UILabel resultRewardsDes;
  private UILabel heartLifeLabel;
  private UIPanel heartListPanel;
  private GameObject heartPrefab;
  /// <summary>
  /// The selected boss, shared by SetModel, SetBossListArrow, OptionButtonClick and SetDefaultData.
  /// A value of 0 means no boss is selected, and SetDefaultData then falls back to the first boss.
  /// </summary>
  public static int bossId;
  /// <summary>
  /// Set from the selected boss entry. A value of 0 hides the detail button. Detail sends this
  /// value, together with month, in its rank-list request.
  /// </summary>
  private int battleId;
  private int guildId;
  private string month;
  /// <summary>
  /// These localized label texts stay empty until InitDataStore runs. OptionButtonClick compares
  /// the button label against them to decide what a click does.
  /// </summary>
  private string joinStr = string.Empty;
  private string battleStr = string.Empty;
  private string summonStr = string.Empty;
  private string guildShopStr = string.Empty;
  private bool canSummonBoss;
  private bool inGuild;
  public override string id
  {
    get
    {
      return StateName;
    }
  }

  public GameStateGuildSummonBoss()
  {}

  public override void Initialize()
  {}

  protected void RegisterDataStore()
  {
    CreateDataStoreJson(DataStore_Bosses);
    CreateDataStoreClass<DeckItemVO>(DataStore_BossModel);
    CreateDataStoreJson(DataStore_BossDrop);
  }

  protected void UnRegisterDataStore()
  {
    DeleteDataStore(DataStore_Bosses);
    DeleteDataStore(DataStore_BossModel);
    DeleteDataStore(DataStore_BossDrop);
  }

  /// <summary>
  /// Puts the whole reply at the root path of the bosses store, then reads the guild flags back
  /// from it. When data is null the earlier flags are kept. Runs both in OnEnter and on each
  /// "getGuildBoss" reply.
  /// </summary>
  protected void InitDataStore(object data)
  {
    if (data != null && GetDataStore(DataStore_Bosses) != null)
    {
      GetDataStore(DataStore_Bosses).SetValue(string.Empty, data);
      JObject main = GetDataStore(DataStore_Bosses).GetValue<JObject>(string.Empty);
      // Only an "allowSummon" value of 1 lets a sleeping boss be summoned. Any other number turns
      // summoning off.
      this.canSummonBoss = main.Value<int>("allowSummon") == 1 ? true : false;
      this.inGuild = main.Value<bool>("inGuild");
      this.guildId = main.Value<int>("guildId");
    }

    this.joinStr = StringUtil.GetString("guild.boss.join");
    this.battleStr = StringUtil.GetString("sidebar.boss.battle");
    this.summonStr = StringUtil.GetString("sidebar.chrome.summon");
    this.guildShopStr = StringUtil.GetString("guild.guildshop.title");
  }

  /// <summary>
  /// Must run after RegisterDataStore and InitDataStore, because InitTopSource reads holdAssets
  /// from the bosses store. The model panel stays hidden until SetModel picks a boss.
  /// </summary>
  protected void InitScreen(UIScreen screen)
  {
    this.InitTopSource(screen);

    this.bossList = screen.GetUINode("BossList") as UIScrollList;
    // Binds one list item to each entry of the "bosses" array. Clicking an item selects it through
    // ClickBossItem.
    UICustomListLink uiCustomListLink = UICustomListLink.Link<GuildSummonBossItemDataLink>(this.bossList, DataStore_Bosses, "bosses");
    uiCustomListLink.actions.On<GuildSummonBossItemDataLink>("Event_ItemClick", new FC.Action<GuildSummonBossItemDataLink>(this.ClickBossItem));

    UIReference modelReference = screen.GetUINode("Model") as UIReference;
    UIDataLinkFigureEx.Link(modelReference.refObject, DataStore_BossModel, string.Empty, 3.2f, 0f, 1f, 1.0f);

    UIScrollList dropScrollList = screen.GetUINode("DropScrollList") as UIScrollList;
    CommonItemListDataLink.Link(dropScrollList, DataStore_BossDrop, string.Empty, false);

    this.battleButton = screen.GetUINode("BattleButton") as UIButtonSliced;
    this.detailButton = screen.GetUINode("DetailButton") as UIButtonSliced;
    this.costCountLabel = screen.GetUINode("CostCount") as UILabel;
    this.costSprite = screen.GetUINode("CostSprite") as UIReference;
    this.heartLifeLabel = screen.GetUINode("lifeNum") as UILabel;
    this.heartListPanel = screen.GetUINode("HeartListPanel") as UIPanel;
    this.heartPrefab = screen.GetUINode("Heart").gameObject;
    this.resultRewardsDes = screen.GetUINode("ResultRewardsDes") as UILabel;
    this.battleTipLabel = screen.GetUINode("BattleTip") as UILabel;
    this.modelPanel = screen.GetUINode("ModelPanel") as UIPanel;
    if (modelPanel != null)
    {
      modelPanel.gameObject.SetActive(false);
    }

    UIEventListener battleEventListener = UIEventListener.Get(this.battleButton.gameObject);
    battleEventListener.onClick = this.OptionButtonClick;

    UIEventListener detailEventListener = UIEventListener.Get(this.detailButton.gameObject);
    detailEventListener.onClick = this.Detail;

    UIEventListener homeEventListener = UIEventListener.Get(screen.GetUINode("HomeButton").gameObject);
    homeEventListener.onClick = this.GoHome;
  }

  /// <summary>
  /// Shows up to two held-asset counters, bound to holdAssets[0] and holdAssets[1]. A slot whose
  /// entry is missing has its parent hidden. SetDefaultData calls this again after a reply
  /// refreshes the store.
  /// </summary>
  private void InitTopSource(UIScreen screen)
  {
    if (screen == null)
    {
      return;
    }

    UIReference source1Reference = screen.GetUINode("Source1") as UIReference;
    if (GetDataStore(DataStore_Bosses).GetValue("holdAssets[0]") != null)
    {
      CommonItemDataLink itemDataLink1 = CommonItemDataLink.Link(source1Reference.refObject, DataStore_Bosses, "holdAssets[0]", false);
      itemDataLink1.ShowBg(false);
      itemDataLink1.ShowCount(false);
      source1Reference.transform.parent.gameObject.SetActive(true);
      UINode source1Node = screen.GetUINode("Source1Num");
      UIGeneralNodeLink.Link(source1Node, DataStore_Bosses, "holdAssets[0].count");
    }
    else
    {
      source1Reference.transform.parent.gameObject.SetActive(false);
    }

    UIReference source2Reference = screen.GetUINode("Source2") as UIReference;
    if (GetDataStore(DataStore_Bosses).GetValue("holdAssets[1]") != null)
    {
      CommonItemDataLink itemDataLink2 = CommonItemDataLink.Link(source2Reference.refObject, DataStore_Bosses, "holdAssets[1]", false);
      itemDataLink2.ShowBg(false);
      itemDataLink2.ShowCount(false);
      source2Reference.transform.parent.gameObject.SetActive(true);
      UINode source2Node = screen.GetUINode("Source2Num");
      UIGeneralNodeLink.Link(source2Node, DataStore_Bosses, "holdAssets[1].count");
    }
    else
    {
      source2Reference.transform.parent.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// RegisterDataStore runs first because InitDataStore writes into the bosses store and InitScreen
  /// binds to all three stores.
  /// </summary>
  protected override void OnEnter(object data)
  {
    this.RegisterDataStore();
    this.screen = CreateScreen(this.id);
    this.InitDataStore(data);
    this.InitScreen(this.screen);
    this.PushScreen(this.screen, 10);
  }

  /// <summary>
  /// Sets up the menu and background, then fetches the boss data again. The reply completes the
  /// screen through OnNetEvent.
  /// </summary>
  protected override void OnShow()
  {
    GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
    menuData.AddMenuItem("back", "sidebar.common.back", "PopState");
    menuData.bShowBuyGems = true;
    ActiveState("menu", menuData);

    ActiveState("Background", "Art/Common/background/common_bg");
    DisableState("ChatDialoge");
    SentRequest();
  }

  /// <summary>
  /// Static, so the request can be sent without an instance. OnNetEvent handles the reply.
  /// </summary>
  public static void SentRequest()
  {
    FC.Net.Request request = GetRequest("getGuildBoss");
    SendRequest(request);
  }

  protected override void OnPaused()
  {
    DisableState("menu");
  }

  /// <summary>
  /// Clearing bossId means the next entry selects the reply's top-level bossId if there is one, and
  /// otherwise bosses[0].
  /// </summary>
  protected override void OnLeave()
  {
    UnRegisterDataStore();
    ClearScreensCreated();
    bossId = 0;
  }

  public override bool OnNetEvent(string id, JToken data)
  {
    switch(id)
    {
      case "guildBossRankList" :
        PushState("GuildSummonBattleDetail", data);
        return true;
      // A guild status other than 1 sends the player to the guild gate state. Status 1 needs no
      // action here.
      case "getGuild" :
        GuildVO guild = JSON.ParseObject<GuildVO>(data.ToString());
        if (guild.status != 1)
        {
          GotoState("GuildGate", guild);
        }
        return true;
      // The reply is consumed here with no further handling.
      case "unleashBoss":
        return true;
      // When this state is on the stack or shown, the reply refreshes the stores, and a boss is
      // re-selected only while the screen is shown. Otherwise the reply opens a new instance of
      // this state with the data and sends the "summonBoss" FTE event.
      case "getGuildBoss" :
        if (IsStateInStack(this.id) || this.isShow)
        {
          InitDataStore(data);
          if (this.isShow)
          {
            Coroutines.Run(SetDefaultData());
          }
        }
        else
        {
          PushState(GameStateGuildSummonBoss.StateName, data);
          SendEvent("FTE_Event_Msg", "summonBoss");
        }
        return true;
    }
    return false;
  }

  private void ClickBossItem(GuildSummonBossItemDataLink dataLink)
  {
    if (dataLink != null)
    {
      SetModel(dataLink.data, dataLink.dataPath);
    }
  }

  /// <summary>
  /// data is one boss entry and dataPath is its path in the bosses store, such as "bosses[2]". The
  /// path binds the cost icon to that entry. Also records the ids that the battle and detail
  /// actions use.
  /// </summary>
  private void SetModel(JObject data, string dataPath)
  {
    if (data == null)
    {
      return;
    }

    this.modelPanel.gameObject.SetActive(true);
    bossId = (int)data.Value<int>("bossId");
    this.battleId = (int)data.Value<int>("battleId");
    this.month = (string)data.Value<string>("month");
    int cardId = data.Value<int>("card");
    this.detailButton.transform.parent.gameObject.SetActive(this.battleId == 0 ? false : true);
    DeckItemVO cardModelInfo = GDSUtil.GetCard(cardId.ToString());
    GetDataStore("DataStore_BossModel").SetValue(string.Empty, cardModelInfo);

    // The drop store is overwritten only when "reward" is an array. Otherwise the previous boss's
    // drops stay on screen.
    JArray rewards = data.SelectToken("reward") as JArray;
    if (rewards != null)
    {
      GetDataStore("DataStore_BossDrop").SetValue(string.Empty, rewards);
    }

    // A REVIVING boss shows the rewards text. Every other status shows the possible-rewards text.
    GuildSummonBossStatus status = (GuildSummonBossStatus)data.Value<int>("status");
    if (status == GuildSummonBossStatus.REVIVING)
    {
      resultRewardsDes.SetData(StringUtil.GetString("guild.summonBoss.rewards"));
    }
    else
    {
      resultRewardsDes.SetData(StringUtil.GetString("guild.summonboss.possiblerewards"));
    }

    SetOptionButton(data);

    CommonItemDataLink iconDataLink1 = CommonItemDataLink.Link(costSprite, DataStore_Bosses, dataPath + ".cost[0]", false);
    iconDataLink1.ShowBg(false);
    iconDataLink1.ShowCount(false);

    // cost[0] is read directly, so each boss entry needs a non-empty cost array.
    JArray costs = data["cost"] as JArray;
    costCountLabel.SetData((object)costs[0].Value<int>("count"));

    this.SetBossListArrow();
    this.SetBossLife(data);
  }

  /// <summary>
  /// Rebuilds the heart row on each call. For example, maxUnleashCount 3 and reviveCount 1 give
  /// hearts at x 0, 23 and 46, with the first heart's "fg" hidden, and the label reads "2 / 3". A
  /// maxUnleashCount of 0 or less hides the whole heart title panel.
  /// </summary>
  private void SetBossLife(JObject data)
  {
    Transform heartTitlePanel = heartListPanel.gameObject.transform.parent;
    // The old hearts are removed first, so switching bosses does not stack heart rows.
    heartListPanel.gameObject.ClearChildren();

    int maxLife = data.Value<int>("maxUnleashCount");
    int reviveCount = data.Value<int>("reviveCount");
    if (maxLife > 0)
    {
      heartTitlePanel.gameObject.SetActive(true);
      for (int i = 0; i < maxLife; i ++)
      {
        GameObject itemObj = (GameObject)UnityEngine.Object.Instantiate(heartPrefab);
        UINode itemNode = itemObj.GetComponent<UINode>();
        itemObj.transform.parent = heartListPanel.transform;
        itemNode.position = new Vector2(i * 23, 0);
        itemObj.gameObject.SetActive(true);
        // Hides "fg" on the first reviveCount hearts, which marks them as used.
        if (i <= (reviveCount - 1))
        {
          itemNode.GetUINode("fg").gameObject.SetActive(false);
        }
      }
      heartListPanel.scaleSize = Vector2.zero;

      int left = maxLife - reviveCount;
      heartLifeLabel.SetData(StringUtil.GetString("boss.lifeNum", new string[] {(left + " / " + maxLife)}));
    }
    else
    {
      heartTitlePanel.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// A player outside the guild always gets the join button, whatever the boss status. In the
  /// guild, a sleeping boss shows summon only when summoning is allowed, and otherwise the button
  /// is hidden. A status not listed leaves the button as it was.
  /// </summary>
  private void SetOptionButton(JObject data)
  {
    if (inGuild)
    {
      GuildSummonBossStatus status = (GuildSummonBossStatus)data.Value<int>("status");
      switch (status)
      {
        case GuildSummonBossStatus.SLEEPING: //Summon
        if (canSummonBoss)
        {
          this.ShowSummBossButton();
        }
        else
        {
          this.DisableOptionButton();
        }
        break;
        case GuildSummonBossStatus.IN_BATTLE: //Battle
        this.ShowBattleButton();
        break;
        case GuildSummonBossStatus.REVIVING: //Guild Shop
        this.ShowGuildShopButton();
        break;
      }
    }
    else //Join Guild
    {
      this.ShowJoinButton();
    }
  }

  /// <summary>
  /// The summon variant moves the tip label to x 265 and shows the cost. The join, battle and shop
  /// variants put the label at x 180 and hide the cost.
  /// </summary>
  private void ShowSummBossButton()
  {
    Vector2 pos = this.battleTipLabel.position;
    pos.x = 265f;
    this.battleTipLabel.position = pos;
    this.battleTipLabel.SetData(this.summonStr);
    this.battleButton.transform.parent.gameObject.SetActive(true);
    this.costCountLabel.transform.parent.gameObject.SetActive(true);
  }

  private void ShowJoinButton()
  {
    Vector2 pos = this.battleTipLabel.position;
    pos.x = 180f;
    this.battleTipLabel.position = pos;
    this.battleTipLabel.SetData(this.joinStr);
    this.battleButton.transform.parent.gameObject.SetActive(true);
    this.costCountLabel.transform.parent.gameObject.SetActive(false);
  }

  private void ShowBattleButton()
  {
    Vector2 pos = this.battleTipLabel.position;
    pos.x = 180f;
    this.battleTipLabel.position = pos;
    this.battleTipLabel.SetData(this.battleStr);
    this.battleButton.transform.parent.gameObject.SetActive(true);
    this.costCountLabel.transform.parent.gameObject.SetActive(false);
  }

  private void ShowGuildShopButton()
  {
    Vector2 pos = this.battleTipLabel.position;
    pos.x = 180f;
    this.battleTipLabel.position = pos;
    this.battleTipLabel.SetData(guildShopStr);
    this.battleButton.transform.parent.gameObject.SetActive(true);
    this.costCountLabel.transform.parent.gameObject.SetActive(false);
  }

  private void DisableOptionButton()
  {
    this.battleButton.transform.parent.gameObject.SetActive(false);
  }

  /// <summary>
  /// Marks as selected only the list item whose bossId equals the static bossId, and clears the
  /// mark on every other item.
  /// </summary>
  private void SetBossListArrow()
  {
    List<UINode> bossDataLinks = this.bossList.GetChilds();
    foreach (UINode item in bossDataLinks)
    {
      GuildSummonBossItemDataLink dataLink = item.GetComponent<GuildSummonBossItemDataLink>();
      if (dataLink != null)
      {
        if (dataLink.data != null && dataLink.data.Value<int>("bossId") == bossId)
        {
          dataLink.SetItemSelectState(true);
        }
        else
        {
          dataLink.SetItemSelectState(false);
        }
      }
    }
  }

  /// <summary>
  /// Picks the action by comparing the label text with the stored strings. The battle case rescans
  /// the list for the selected boss's battleId and month. If no item matches, it keeps the current
  /// values, then starts the battle directly without a request. Text that matches none of the
  /// strings sends nothing.
  /// </summary>
  private void OptionButtonClick(GameObject obj)
  {
    string str = this.battleTipLabel.text;
    FC.Net.Request request = null;
    if (str.Equals(joinStr))
    {
      request = GetRequest("getGuild");
    }
    else if (str.Equals(battleStr))
    {
      List<UINode> bossDataLinks = this.bossList.GetChilds();
      foreach (UINode item in bossDataLinks)
      {
        GuildSummonBossItemDataLink dataLink = item.GetComponent<GuildSummonBossItemDataLink>();
        if (dataLink != null && dataLink.data != null && dataLink.data.Value<int>("bossId") == bossId)
        {
          this.battleId = dataLink.data.Value<int>("battleId");
          this.month = dataLink.data.Value<string>("month");
          break;
        }
      }
      GameStateVersus.BattleGuildSummonBoss(this.battleId, this.guildId, this.month);
    }
    else if (str.Equals(summonStr))
    {
      request = GetRequest("unleashBoss");
      if (request != null)
      {
        request.AddData("bossId", bossId);
      }
    }
    else if (str.Equals(guildShopStr))
    {
      request = GetRequest("getGuildShopItems");
    }

    if (request != null)
    {
      SendRequest(request);
    }
  }

  /// <summary>
  /// Selects the boss to display. A top-level "bossId" in the reply wins. Next, when no boss is
  /// selected yet, bosses[0] is used. Otherwise the current static bossId stays. When the list item
  /// count does not yet match the bosses count, the coroutine waits one frame before using the
  /// list.
  /// </summary>
  private IEnumerator SetDefaultData()
  {
    if (this.bossList == null)
    {
      yield return null;
    }

    List<UINode> bossDataLinks = this.bossList.GetChilds();
    int count = 0;
    int bossIndex = 0;

    if (GetDataStore(DataStore_Bosses).GetValue("bossId") != null)
    {
      bossId = GetDataStore(DataStore_Bosses).GetValue<int>("bossId");
    }
    else if (bossId == 0 && GetDataStore(DataStore_Bosses).GetValue("bosses[0].bossId") != null)
    {
      bossId = GetDataStore(DataStore_Bosses).GetValue<int>("bosses[0].bossId");
    }

    JArray bosses = GetDataStore(DataStore_Bosses).GetValue<JArray>("bosses");
    // For example, with bossId 7 and bosses with ids 5, 7 and 9, bossIndex becomes 1 and the path
    // is "bosses[1]". An id that is not found leaves the index at 0.
    for (int i = 0, childCount = bosses.Count; i < childCount; i ++)
    {
      JToken child = bosses[i];
      if (child.Value<int>("bossId") == bossId)
      {
        bossIndex = i;
        break;
      }
    }

    if (GetDataStore(DataStore_Bosses).GetValue("bosses") != null)
    {
      JArray dataList = GetDataStore(DataStore_Bosses).GetValue<JArray>("bosses");
      if (dataList != null)
      {
        count = dataList.Count;
      }
    }

    if (count != 0 && count != bossDataLinks.Count)
    {
      yield return null;
    }

    // The model is set only when a boss is selected and the list has entries. Otherwise the model
    // panel stays as it was.
    if (bossId != 0 && count != 0)
    {
      this.SetModel(GetDataStore(DataStore_Bosses).GetValue<JObject>("bosses[" + bossIndex + "]"), "bosses[" + bossIndex + "]");
    }

    this.InitTopSource(this.screen);
  }

  /// <summary>
  /// Uses the battleId and month from the last SetModel or battle click. The reply opens
  /// GuildSummonBattleDetail through OnNetEvent.
  /// </summary>
  private void Detail(GameObject obj)
  {
    FC.Net.Request request = GetRequest("guildBossRankList");
    request.AddData("battleId", battleId);
    request.AddData("month", month);
    SendRequest(request);
  }

  private void GoHome(GameObject obj)
  {
    GotoState("chrome");
  }
}
