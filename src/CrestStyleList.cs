/// <summary>
/// The crest styles the crest editor offers, with whether each was bought; its style store
/// keeps them at "styleList.list".
/// </summary>
public class CrestStyleList : DataList<CrestStyleItem>
{
}
