/*
 * Holds the five numeric IDs that make up a guild crest (shape, style, emblem, base color and
 * primary color), with field-by-field comparison and copying. IsEqualExceptColor ignores both
 * color IDs, so two crests that differ only in color still count as equal. Clone copies the values
 * into this existing instance rather than creating a new one.
 */
using UnityEngine;

public class CrestSetting {

    public int crestShapeID = 0;
    public int crestStyleID = 0;
    public int crestEmblemID = 0;
    public int crestBaseColorID = 0;
    public int crestPrimaryColorID = 0;

    public CrestSetting(int shape, int style, int emblem, int baseColor, int primaryColor)
    {
        crestShapeID = shape;
        crestStyleID = style;
        crestEmblemID = emblem;
        crestBaseColorID = baseColor;
        crestPrimaryColorID = primaryColor;
    }

    public CrestSetting()
    {
        crestShapeID = 0;
        crestStyleID = 0;
        crestEmblemID = 0;
        crestBaseColorID = 0;
        crestPrimaryColorID = 0;
    }

    /// <summary>
    /// other must not be null, because its fields are read without a check.
    /// </summary>
    public bool IsEqual(CrestSetting other)
    {
        return crestShapeID == other.crestShapeID &&
            crestStyleID == other.crestStyleID &&
            crestEmblemID == other.crestEmblemID &&
            crestBaseColorID == other.crestBaseColorID &&
            crestPrimaryColorID == other.crestPrimaryColorID;
    }

    public bool IsEqualExceptColor(CrestSetting other)
    {
        return crestShapeID == other.crestShapeID &&
            crestStyleID == other.crestStyleID &&
            crestEmblemID == other.crestEmblemID;
    }

    public void Clone(CrestSetting other)
    {
        crestShapeID = other.crestShapeID;
        crestStyleID = other.crestStyleID;
        crestEmblemID = other.crestEmblemID;
        crestBaseColorID = other.crestBaseColorID;
        crestPrimaryColorID = other.crestPrimaryColorID;
    }
}
