/// <summary>
/// One announcement of the login message panel.
/// </summary>
public class SystemMessageVO
{
    /// <summary>Announcement id; the ids read are kept per player.</summary>
    public int id;

    public string title;
    public string body;

    /// <summary>Seconds left, counted from when the list arrived.</summary>
    public int leftTime;

    /// <summary>
    /// What the OK button does: "url" opens targetDetail as a web page, "button" goes to the
    /// module named targetDetail (Module.Goto); empty shows no button.
    /// </summary>
    public string targetType;

    public string targetDetail;
}
