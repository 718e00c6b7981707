using Newtonsoft.Json.Linq;

/// <summary>
/// The state of a mini-game as the server sends it ("getMiniGame", "playMiniGame", "keepReward",
/// "dismissReward"); the mini-game store holds it at its root.
/// </summary>
public class MiniGameVO
{
    /// <summary>The box the player picked, 1-based; 0 before a pick.</summary>
    public int position;

    /// <summary>The rewards in the boxes, each {type, subType, count, extra}.</summary>
    public JObject[] reward;

    /// <summary>Kind of game token; it picks the token art.</summary>
    public int type;

    /// <summary>Tokens one play costs.</summary>
    public int token;

    /// <summary>Gems one play costs when the player has too few tokens.</summary>
    public int gems;

    /// <summary>
    /// 0 when a box may be picked; any other value while a reward waits to be kept or dismissed.
    /// </summary>
    public int status;

    /// <summary>The ad banner shown on the screen ({imgID, ...}); null when there is none.</summary>
    public JObject banner;
}
