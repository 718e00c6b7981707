/*
 * Pairs a crest shape's base data with whether it was already bought.
 */
using UnityEngine;

public class CrestShapeItem {
    public GDS_CrestShape shapeInfo = null; // Shape基础数据
    public bool bHasPayed = false; // 是否已经购买过
}
