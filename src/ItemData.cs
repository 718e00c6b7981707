/*
 * Holds one item's catalogue fields plus prices derived from them. FixData parses the baseGem
 * string into the normal price and sets the cost type to "Gem"; it must run before prices are
 * read, or they return 0 and null. The sale price currently equals the normal price.
 */
using System.Collections.Generic;
using UnityEngine;
using FC;

public class ItemData
{
    public int itemID = -1;
    public string itemName;
    public string description;
    public string itemType;
    public int points;
    public int itemCount;
    public int enable;
    public string baseGem;
    public int discount = 0; //每天的打折数
    public int discountCountdown;//剩余打折时间

    public int downCount = 0;  //关于具体的限时及关卡解锁限制配置

    private int mTimeStamp = 0;

    public int imgID;

    private int mPriceNormal;

    private string costType;

    public void FixData()
    {
        // A baseGem that is not a number leaves the price at 0.
        int.TryParse(baseGem, out mPriceNormal);
        costType = "Gem";
    }

    public string GetCostType()
    {
        return costType;
    }

    public int GetPriceNormal()
    {
        return mPriceNormal;
    }

    public int GetPriceSale()
    {
        bool sale = false; //百分比打折不做了
        // sale is fixed to false, so discount is never subtracted and this returns mPriceNormal.
        return (sale ? mPriceNormal - discount : mPriceNormal);
    }

    public bool AtDiscount()
    {
        // Needs both a positive discount and time left on it.
        return discount > 0 && discountCountdown > 0;
    }
}

public class ItemDataList
{
    List<ItemData> itemDataList = new List<ItemData>();
}
