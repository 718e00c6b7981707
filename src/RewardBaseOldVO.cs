/*
 * Reward record keyed by type, subtype and count. fixData fills the fix_ icon, name and desc
 * fields through ResourcePathConfig.ItemPathConfig. The helpers test type 3 with subtypes 1, 2 or
 * 5, and return the count or -1 when the type does not match.
 */
using UnityEngine;

public class RewardBaseOldVO {
	public int type;
	public int subtype;
	public int count;
	public string fix_icon;
	public string fix_name;
	public string fix_desc;


	/// <summary>
	/// Two rewards count as equal only when all three of type, subtype and count match; the fix_
	/// fields are ignored.
	/// </summary>
	public bool isEqual(RewardBaseOldVO vo)
	{
		return (vo.type == this.type && vo.subtype == this.subtype && vo.count == count);
	}

	public void setValue(int nType, int nSubtype, int nCount)
	{
		this.type = nType;
		this.subtype = nSubtype;
		this.count = nCount;
	}

	public virtual void fixData()
	{
		ResourcePathConfig.ItemPathConfig( type, subtype,ref fix_name,ref fix_desc,ref fix_icon);
	}
	
	public bool IsVAp()
	{
		return type == 3 && subtype == 1;
	}

	public bool IsVBp()
	{
		return type == 3 && subtype == 2;
	}

	public bool IsFrindPoint()
	{
		return type==3&&subtype==5;
	}

	/// <summary>
	/// Returns null unless type is 2, and otherwise looks the card up by subtype.
	/// </summary>
	public GDS_CardVO GetCard()
	{
		if(type != 2)
		{
			return null;
		}
		return GDSUtil.GetGdsCard(subtype);
	}

	public int GetVApCount()
	{
		if(type==3 && subtype ==1)
		{
			return count;
		}

		return -1;
	}

	public int GetVBpCount()
	{
		if(type==3 && subtype ==2)
		{
			return count;
		}
		
		return -1;
	}

	public int GetFriendPointCount()
	{
		if(type==3 && subtype ==5)
		{
			return count;
		}
		
		return -1;
	}
}
