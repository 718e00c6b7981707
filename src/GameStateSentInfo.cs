using FC.State;

/// <summary>
/// The state registered by start.cs as "SentInfo"; no code enters it.
/// </summary>
public class GameStateSentInfo : GameState
{
    public override string id
    {
        get { return "SentInfo"; }
    }
}
