using FC.State;

/// <summary>
/// The state registered by start.cs as "LoginRewardDetail"; no code enters it.
/// </summary>
public class GameStateLoginRewardDetail : GameState
{
    public override string id
    {
        get { return "LoginRewardDetail"; }
    }
}
