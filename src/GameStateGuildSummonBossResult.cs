/*
 * Shows the outcome of a guild boss battle from the "DataStore_Battle" store. When a
 * "guildBossResult" entry exists, it shows the boss HP as text and as a bar, plus the damage dealt
 * and the rank. Victory or defeat comes from "battle.winner". The menu offers party and ok. The
 * screen's button requests the guild shop items, and this state does not handle that reply itself.
 * Menu and background are applied again when the state continues.
 */
using FC;
using FC.UI;
using UnityEngine;

public class GameStateGuildSummonBossResult : FC.State.GameState
{
  public const string StateName = "GuildSummonBossResult";
  public override string id
  {
    get
    {
      return StateName;
    }
  }

  public GameStateGuildSummonBossResult()
  {
  }

  public override void Initialize()
  {
  }

  public override void Dispose()
  {
    base.Dispose();
  }

  protected override void OnContinued(string prevID)
  {
    this.SetMenuAndBackground();
  }

  protected override void OnEnter(object data)
  {
    FC.DS.DataStore battleStore = GetDataStore("DataStore_Battle");
    UIScreen screen = CreateScreen(this.id);
    if (battleStore.GetValue("guildBossResult") != null)
    {
      UILabel hpLabel = screen.GetUINode("Hp") as UILabel;
      UIProgressBar bossBlood = screen.GetUINode("BossBlood") as UIProgressBar;
      // For example, maxHP 1000 and HP 250.7 give the label "250 / 1000" and a bar value of
      // 0.2507.
      float totalHp = (float)battleStore.GetValue<float>("guildBossResult.maxHP");
      float nowHp = (float)battleStore.GetValue<float>("guildBossResult.HP");
      hpLabel.SetData(Mathf.FloorToInt(nowHp) + " / " + Mathf.FloorToInt(totalHp));
      bossBlood.SetData((float)nowHp / totalHp);

      UILabel dealt = screen.GetUINode("Dealt") as UILabel;
      dealt.SetData(battleStore.GetValue<int>("guildBossResult.damageDealt"));

      UILabel rank = screen.GetUINode("Rank") as UILabel;
      rank.SetData(battleStore.GetValue<int>("guildBossResult.damageRank"));
    }

    var victory = screen.GetUINode("victory");
    var defeat = screen.GetUINode("defeat");
    UILabel battleResult = screen.GetUINode("resultDes") as UILabel;
    int winner = battleStore.GetValue<int>("battle.winner");
    // A winner of 1 shows victory and 2 shows defeat. Any other value leaves both nodes and the
    // description as the screen had them.
    if (winner == 1)
    {
      victory.gameObject.SetActive(true);
      defeat.gameObject.SetActive(false);
      battleResult.SetData(StringUtil.GetString("guild.summonBoss.victoryDescription"));
    }
    else if (winner == 2)
    {
      victory.gameObject.SetActive(false);
      defeat.gameObject.SetActive(true);
      battleResult.SetData(StringUtil.GetString("guild.summonBoss.defeatDescription"));
    }

    var battleButton = screen.GetUINode("BattleButton");
    UIEventListener battleLis = UIEventListener.Get(battleButton.gameObject);
    battleLis.onClick = this.GoToGuildShop;

    this.SetMenuAndBackground();
    this.PushScreen(screen, 10);
  }

  private void GoToGuildShop(GameObject obj)
  {
    FC.Net.Request request = GetRequest("getGuildShopItems");
    if (request != null)
    {
      SendRequest(request);
    }
  }

  /// <summary>
  /// Restores the saved background music and turns the menu off.
  /// </summary>
  protected override void OnLeave()
  {
    SoundHelper.PlaySavedBG();
    DisableState("menu");
  }

  private void SetMenuAndBackground()
  {
    GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
    menuData.AddMenuItem("party", "sidebar.chrome.party", null, new FC.Action<GameStateMenu.MenuDataItem>(this.OnClickParty));
    menuData.AddMenuItem("ok", "sidebar.common.ok", null, new FC.Action<GameStateMenu.MenuDataItem>(this.OnClickOK));

    ActiveState("menu", menuData);
    ActiveState("Background", "Art/Common/background/common_bg");
  }

  private void OnClickCloseBtn(GameObject obj)
  {
    this.PopState();
  }

  /// <summary>
  /// Opens the party screen over this one with the quest party type, so returning continues this
  /// state.
  /// </summary>
  private void OnClickParty(GameStateMenu.MenuDataItem item)
  {
    FC.State.GameState.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
  }

  private void OnClickOK(GameStateMenu.MenuDataItem item)
  {
    this.PopState();
  }
}
