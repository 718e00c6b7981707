/// <summary>
/// The crest shapes the crest editor offers, with whether each was bought; its shape store
/// keeps them at "shapeList.list".
/// </summary>
public class CrestShapeList : DataList<CrestShapeItem>
{
}
