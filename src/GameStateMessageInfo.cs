using FC.State;

/// <summary>
/// The state registered by start.cs as "MessageInfo"; no code enters it.
/// </summary>
public class GameStateMessageInfo : GameState
{
    public override string id
    {
        get { return "MessageInfo"; }
    }
}
