using FC.State;

/// <summary>
/// The state registered by start.cs as "LoginReward"; no code enters it.
/// </summary>
public class GameStateLoginReward : GameState
{
    public override string id
    {
        get { return "LoginReward"; }
    }
}
