using FC.State;

/// <summary>
/// The state registered by start.cs as "PVPRankingDialog"; no code enters it.
/// </summary>
public class GameStatePVPRankingDialog : GameState
{
    public override string id
    {
        get { return "PVPRankingDialog"; }
    }
}
