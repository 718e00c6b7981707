/// <summary>
/// The rows of the guild members page; the members store holds them at "list".
/// </summary>
public class GuildMemberItemList : DataList<GuildMemberItemData>
{
}
