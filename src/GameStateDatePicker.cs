using FC.State;

/// <summary>
/// The state registered by start.cs as "DatePicker"; no code enters it.
/// </summary>
public class GameStateDatePicker : GameState
{
    public override string id
    {
        get { return "DatePicker"; }
    }
}
