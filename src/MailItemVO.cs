/// <summary>
/// A mail to write, handed to the "newMessage" state: who it goes to and how it starts.
/// </summary>
public class MailItemVO
{
    /// <summary>Name of the player the mail goes to.</summary>
    public string sendToName;

    /// <summary>Uid of the player the mail goes to; 0 when only the name is known.</summary>
    public int sendToUid;

    /// <summary>The mail starts with an empty subject (a new mail, not a reply).</summary>
    public bool nullSubject;
}
