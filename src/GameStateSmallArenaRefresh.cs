using FC.State;

/// <summary>
/// The state registered by start.cs as "SmallArenaRefresh"; no code enters it.
/// </summary>
public class GameStateSmallArenaRefresh : GameState
{
    public override string id
    {
        get { return "SmallArenaRefresh"; }
    }
}
