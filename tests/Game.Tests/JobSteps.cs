using FC.UI;

/// <summary>
/// Steps of a player's run shared by the job tests: a tap that waits until nothing (such as the
/// busy overlay of a pending request) lies over the node, and a look at the shown screens.
/// </summary>
public static class JobSteps
{
    public static void Tap(GameRun game, string name)
    {
        game.RunUntil(() => UITouch.FindTopmost(name) != null && UITouch.lastReport.Contains(" found in screen "));
        game.Click(name);
    }

    /// <summary>Whether the text is in what the host's show prints.</summary>
    public static bool Shows(string text)
    {
        return ScreensManager.Instance.Describe().Contains(text);
    }
}
