/*
 * Pairs a crest style's base data with whether it was already bought.
 */
using UnityEngine;

public class CrestStyleItem {
    public GDS_CrestStyle styleInfo = null; // Style基础数据
    public bool bHasPayed = false; // 是否已经购买过
}
