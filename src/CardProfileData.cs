/// <summary>
/// What the card profile screen ("CardProfile", GameStateCardProfile) is entered with: the card to
/// show, and whether it comes in with its appearing animation (a freshly summoned card).
/// </summary>
public class CardProfileData
{
    public DeckItemVO item;

    public bool isAnimationEnable;

    public CardProfileData()
    {
    }
}
