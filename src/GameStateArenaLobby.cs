using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// The arena lobby, entered from home (GameStateChrome.GotoArena): the arena tickets the player
/// holds, the arena tournament's rewards, and the arena party (MainParty with the ARENA deck)
/// from the side menu. The arena tutorial (FTE stage 5) starts when it is entered. The side
/// menu's challenge asks for an arena opponent (GameStateVersus.BattleVersusPVP, getVSInfo with the
/// tournament as the big arena and no opponent chosen, so the server matches one); arena fights
/// (Versus, Battle, PVPResult) come back to it.
/// </summary>
public class GameStateArenaLobby : GameState
{
    public const string StateName = "arenaLobby";

    /// <summary>The tournament whose rewards the lobby shows.</summary>
    public const string ArenaTournamentId = "arena";

    private UINode ticketNode;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    protected override void OnEnter(object data)
    {
        UIScreen screen = CreateScreen(StateName);
        ticketNode = screen.GetUINode("TicketNum");
        UIEventListener.Get(screen.GetUINode("RewardBtn").gameObject).onClick = OnClickReward;
        UpdateTickets();
        PushScreen(screen, 10);
    }

    protected override void OnShow()
    {
        SetMenuAndBackground();
    }

    protected override void OnPaused()
    {
        DisableState("menu");
        SoundHelper.StopAMB();
    }

    protected override void OnContinued(string prevID)
    {
        UpdateTickets();
    }

    protected override void OnLeave()
    {
        ticketNode = null;
        SoundHelper.StopAMB();
        DisableState("menu");
    }

    private void SetMenuAndBackground()
    {
        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.AddMenuItem("battle", "sidebar.arena.challenge", null, OnClickChallenge);
        menuData.AddMenuItem("party", "sidebar.chrome.party", null, OnClickParty);
        menuData.AddMenuItem("back", "sidebar.common.back", "GotoChrome");
        menuData.bShowBuyGems = true;
        ActiveState("menu", menuData, true);
        ActiveState("Background", "Art/Common/background/common_bg");
        DisableState("ChatDialoge");
        SoundHelper.PlayAMB(SoundName.AMB_ArenaCrowd);
    }

    private void UpdateTickets()
    {
        if (ticketNode != null)
        {
            ticketNode.SetData(PropertyUtil.GetItemCount(PropertyUtil.arenaTicketID));
        }
    }

    private void OnClickChallenge(GameStateMenu.MenuDataItem item)
    {
        GameStateVersus.BattleVersusPVP(string.Empty, ArenaTournamentId, string.Empty);
    }

    private void OnClickParty(GameStateMenu.MenuDataItem item)
    {
        PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.ARENA));
    }

    private void OnClickReward(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        GameStateTournamentReward.OpenReward(ArenaTournamentId);
    }
}
