/*
 * Shows the outcome screen after a PVE battle. It reads the "DataStore_Battle" store that the
 * battle state filled. OnEnter links the reward item grid, shows an empty-loot tip when the grid
 * has no items, and fills the win or loss title, the three base reward amounts and the fixed
 * captions. It then sets up the menu and background and may open a rating dialog. Leaving restores
 * the saved music, pops the screen and disables the menu.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;

using FC;
using FC.DS;
using FC.State;
using FC.UI;

class GameStatePVEResult : GameState
{
    public new const string StateName = "PVEResult";

    public override string id { get { return StateName; } }

    public override void Initialize()
    {
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override void OnContinued(string prevID)
    {
        SetMenuAndBackground();
    }

    protected override void OnEnter(object data)
    {
        DataStore ds = GetDataStore("DataStore_Battle");
        UIScreen content = CreateScreen(GameStatePVEResult.StateName);

        UINode nodeList = content.GetUINode("ItemList");
        UIGrid itemGrid = nodeList as UIGrid;
        // With no "reward" the grid count is forced to 0, which shows the empty-loot tip below.
        if (ds.GetValue("reward") == null)
        {
            itemGrid.count = 0;
        }
        else
        {
            CommonItemListDataLink.Link(nodeList, "DataStore_Battle", "reward", false);
        }
        // 如果 奖励是空的 就显示特定文字
        UILabel lootDropNullTip = content.GetUINode("LootDropNullTip") as UILabel;
        if (itemGrid.count == 0)
        {
            lootDropNullTip.gameObject.SetActive(true);
            string tip = StringUtil.GetString("pve.result.lootdrops");
            lootDropNullTip.SetData(tip);
        }
        else
        {
            lootDropNullTip.gameObject.SetActive(false);
        }

        // 经验
        UILabel expValue = content.GetUINode("ExpValue") as UILabel;
        // 金币
        UILabel goldValue = content.GetUINode("GoldValue") as UILabel;
        // 友情点
        UILabel FpValue = content.GetUINode("FpValue") as UILabel;
        // The three base rewards are read by position 0, 1 and 2. If "baseReward" is missing, all
        // three show "0".
        if (ds.GetValue("baseReward") == null)
        {
            expValue.SetData("0");
            goldValue.SetData("0");
            FpValue.SetData("0");
        }
        else
        {
            string exp = ds.GetValue<string>("baseReward[0].count");
            string resultStr = string.Empty;
            getResultStr(exp, out resultStr);
            expValue.SetData(resultStr);

            string gold = ds.GetValue<string>("baseReward[1].count");
            getResultStr(gold, out resultStr);
            goldValue.SetData(resultStr);

            string Fp = ds.GetValue<string>("baseReward[2].count");
            getResultStr(Fp, out resultStr);
            FpValue.SetData(resultStr);
        }

        UILabel resultLable = content.GetUINode("ResultLable") as UILabel;
        UILabel resultDesc = content.GetUINode("ResultDesc") as UILabel;
        // 战斗胜利
        int victoryInt = ds.GetValue<int>("battle.winner");
        // 1 shows victory and 2 shows defeat. Any other value leaves the label unchanged.
        if (victoryInt == 1)
        {
            // "胜利"
            string victory = StringUtil.GetString("pve.result.victory");
            resultLable.SetData(victory);
        }
        else if (victoryInt == 2)
        {
            // "战败"
            string defeate = StringUtil.GetString("pve.result.defeated");
            resultLable.SetData(defeate);
        }

        // 小标题
        UILabel headLine = content.GetUINode("HeadLine") as UILabel;
        string headTitle = StringUtil.GetString("pve.result.headtitle");
        headLine.SetData(headTitle);
        // 金币
        UILabel goldLable = content.GetUINode("GoldLabel") as UILabel;
        string goldTitle = StringUtil.GetString("pve.result.gold");
        goldLable.SetData(goldTitle);
        UILabel goldDesc = content.GetUINode("GoldDesc") as UILabel;
        string goldT = StringUtil.GetString("pve.result.golddesc");
        goldDesc.SetData(goldT);

        // 召唤币
        UILabel charm = content.GetUINode("SummonCharms") as UILabel;
        string summon = StringUtil.GetString("pve.result.summon");
        charm.SetData(summon);
        // 召唤币描述
        UILabel charmDesc = content.GetUINode("SummonCharmsDesc") as UILabel;
        string summonDesc = StringUtil.GetString("pve.result.summondesc");
        charmDesc.SetData(summonDesc);

        // 战果label  rewardItemLabel
        UILabel resultLabel = content.GetUINode("RewardItemLabel") as UILabel;
        string resultItem = StringUtil.GetString("pve.result.rewardItem");
        resultLabel.SetData(resultItem);

        SetMenuAndBackground();
        PushScreen(content, 10);

        ShowAppIRater(ds);
    }

    /// <summary>
    /// Cuts the text at the first '.', so "120.5" becomes "120". Text with no dot, or with a dot at
    /// position 0 such as ".5", is returned unchanged.
    /// </summary>
    void getResultStr(string origiStr, out string resultStr)
    {
        int tempInt = origiStr.IndexOf('.');
        if (tempInt > 0)
        {
            resultStr = origiStr.Substring(0, tempInt);
            return;
        }
        resultStr = origiStr;
    }

    protected override void OnLeave()
    {
        SoundHelper.PlaySavedBG(1);
        PopScreen(10);
        DisableState("menu");
    }

    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
        menu.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty,false,false,false);
        menu.AddMenuItem("ok", "sidebar.common.ok", null, OnClickOK, false, false, false);
        ActiveState("menu", menu);

        ActiveState("Background", "Art/Common/background/common_bg");
    }

    /// <summary>
    /// These two battle replies are claimed and dropped while this state handles events, so they
    /// start nothing from here.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "guildBossBattle":
            case "guildMemberPK":
                return true;
        }

        return false;
    }

    private void OnClickCloseBtn(GameObject obj)
    {
        PopState();
    }

    private void OnClickParty(GameStateMenu.MenuDataItem item)
    {
        PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
    }

    private void OnClickOK(GameStateMenu.MenuDataItem item)
    {
        PopState();
    }

    /// <summary>
    /// The dialog needs bossSubType 2, a winner of 1, and the "showAppIRaterPVE" pref already at 1.
    /// The pref is set to 1 on every call, so while it is still unset the dialog never appears.
    /// Example: the first qualifying win sees 0 and stays silent, and a later qualifying win opens
    /// the dialog.
    /// </summary>
    private void ShowAppIRater(DataStore ds)
    {
        if (ds == null)
        {
            return;
        }

        bool needShow = false;
        int winner = ds.GetValue<int>("battle.winner");
        if (ds.GetValue("bossSubType") != null)
            needShow = ds.GetValue<int>("bossSubType") == 2 && winner == 1;
        else
            needShow = false;
        int isShowAppIRater = PlayerPrefs.GetInt("showAppIRaterPVE", 0);
        if (isShowAppIRater == 0)
        {
            needShow = false;
        }
        PlayerPrefs.SetInt("showAppIRaterPVE", 1);
        if (needShow)
        {
            needShow = false;
            GameStateRate appState = GetState("AppIRater") as GameStateRate;
            appState.OpenAppIRaterDlg();
        }
    }
}
