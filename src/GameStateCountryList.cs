using FC.State;

/// <summary>
/// The state registered by start.cs as "CountryList"; no code enters it.
/// </summary>
public class GameStateCountryList : GameState
{
    public override string id
    {
        get { return "CountryList"; }
    }
}
