/*
 * Pairs an emblem's base data with whether it was already bought.
 */
using UnityEngine;

public class CrestEmblemItem {
    public GDS_CrestEmblem emblemInfo = null; // 纹章基础数据
    public bool bHasPayed = false; // 是否已经购买过
}
