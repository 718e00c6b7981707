using FC.State;

/// <summary>
/// The state registered by start.cs as "Achievement"; no code enters it.
/// </summary>
public class GameStateAchievement : GameState
{
    public override string id
    {
        get { return "Achievement"; }
    }
}
