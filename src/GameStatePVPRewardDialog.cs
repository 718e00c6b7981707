using FC.State;

/// <summary>
/// The state registered by start.cs as "PVPRewardDialog"; no code enters it.
/// </summary>
public class GameStatePVPRewardDialog : GameState
{
    public override string id
    {
        get { return "PVPRewardDialog"; }
    }
}
