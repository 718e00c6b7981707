using FC.State;

/// <summary>
/// The state registered by start.cs as "NotificationInfo"; no code enters it.
/// </summary>
public class GameStateNotificationInfo : GameState
{
    public override string id
    {
        get { return "NotificationInfo"; }
    }
}
