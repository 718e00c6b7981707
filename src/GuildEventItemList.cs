/// <summary>
/// The events of the guild feed page, newest first; the events store holds them at "list".
/// </summary>
public class GuildEventItemList : DataList<GuildEvent>
{
}
