using FC.State;

/// <summary>
/// The state registered by start.cs as "SmallArena"; no code enters it.
/// </summary>
public class GameStateSmallArena : GameState
{
    public override string id
    {
        get { return "SmallArena"; }
    }
}
