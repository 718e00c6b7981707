/// <summary>
/// The base or the primary colours the crest editor offers; each colour store holds one at its
/// root, the colours at "list".
/// </summary>
public class CrestColorList : DataList<GDS_CrestColor>
{
}
