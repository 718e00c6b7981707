/// <summary>
/// The crest emblems the crest editor offers, with whether each was bought; its emblem store
/// keeps them at "emblemList.list".
/// </summary>
public class CrestEmblemList : DataList<CrestEmblemItem>
{
}
