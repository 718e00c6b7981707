using FC.State;

/// <summary>
/// The state registered by start.cs as "PrivetorIDSignUp"; no code enters it.
/// </summary>
public class GameStatePrivetorIDSignUp : GameState
{
    public override string id
    {
        get { return "PrivetorIDSignUp"; }
    }
}
