/// <summary>
/// Guilds as rows of a list: guild search results and the guild leaderboard. The list store
/// holds the rows at "list".
/// </summary>
public class GuildItemDataList : DataList<GuildItemData>
{
}
