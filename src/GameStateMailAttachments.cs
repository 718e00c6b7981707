using FC.State;

/// <summary>
/// The state registered by start.cs as "MailAttachments"; no code enters it.
/// </summary>
public class GameStateMailAttachments : GameState
{
    public override string id
    {
        get { return "MailAttachments"; }
    }
}
