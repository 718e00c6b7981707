/*
 * Holds a deck table of three columns and keeps a flat item list plus two lookup maps built from
 * the columns' items. UpdateItemList rebuilds the list and both maps from the columns, so InTable
 * and BaseIdInTable only reflect column changes after it runs. AddItemToList extends the current
 * list and maps without rereading the columns. Until the first rebuild, the list and maps are
 * empty.
 */
using System;
using System.Collections.Generic;

public class DeckTableData 
{
	public List<DeckColumnData> tableData;
	
	private List<DeckItemVO> itemVoList;
	/// <summary>
	/// Keyed by gid; InTable reads it.
	/// </summary>
	private Dictionary<int,DeckItemVO> itemDic;
	/// <summary>
	/// Keyed by baseId; BaseIdInTable reads it.
	/// </summary>
	private Dictionary<int,DeckItemVO> baseItemDic;
	
	
	public DeckTableData ()
	{
		tableData = new List<DeckColumnData>();
		itemVoList = new List<DeckItemVO>();
		itemDic = new Dictionary<int, DeckItemVO>();
		baseItemDic = new Dictionary<int,DeckItemVO>();

		int num = 3;
		for(int i = 0;i<num;i++)
		{
			tableData.Add(new DeckColumnData());
		}
	}

	public List<DeckItemVO> GetSquadDeckItemVoDatas(int squadIndex)
	{
		// Any index outside the column range, such as -1 or 3 with the default three columns,
		// yields null rather than throwing.
		if (squadIndex < tableData.Count && squadIndex >= 0) {
			return tableData [squadIndex].GetDeckItemVoDatas ();
		}
		return null;
	}
	
	/// <summary>
	/// True only when column 0 exists and its first item carries cardData.
	/// </summary>
	public bool HaveTeamLeader()
	{
		bool haveTeamLeader = false;
		if(tableData != null && tableData.Count > 0)
		{
			DeckColumnData firstDeckColumnData = tableData[0];
			if(firstDeckColumnData != null && firstDeckColumnData.itemDatas != null 
			   && firstDeckColumnData.itemDatas.Count > 0)
			{
				DeckColumnItemData firstVo = firstDeckColumnData.itemDatas[0];
				if(firstVo != null && firstVo.cardData != null)
				{
					haveTeamLeader = true;
				}
			}
		}
		return haveTeamLeader;
	}

	/// <summary>
	/// The column info transform from list to string.
	/// </summary>
	/// <returns>The result info.</returns>
	public string ToStr()
	{
		// Columns are joined with commas: column strings "a", "b", "c" give "a,b,c".
		string res = string.Empty;
		for(int i = 0,length = tableData.Count;i < length;i++)
		{
			res+=tableData[i].ToStr();
			if(i<length-1)
			{
				res+=",";
			}
		}
		return res;
	}

	public string[] ToStrArray()
	{
		// The array has one entry per column only when no column string itself contains a comma.
		string expectTableStr = ToStr();
		return expectTableStr.Split(new char[]{','});
	}
	
	/// <summary>
	/// Call this function when table data changed!
	/// </summary>
	public List<DeckItemVO> UpdateItemList()
	{
		itemVoList = new List<DeckItemVO>();
		foreach(var column in tableData)
		{
			itemVoList.AddRange(column.GetDeckItemVoDatas());
		}
		
		itemDic = new Dictionary<int,DeckItemVO>();
		baseItemDic = new Dictionary<int,DeckItemVO>();
		foreach(var vo in itemVoList)
		{
			if(vo != null)
			{
				// Dictionary.Add throws on a repeated key. A repeated gid skips the baseId entry
				// as well, while a repeated baseId leaves the gid entry already added. Either way,
				// the error is logged and the loop continues.
				try
				{
					itemDic.Add(vo.gid,vo);
					baseItemDic.Add(vo.baseId,vo);
				}
				catch(Exception e)
				{
					FC.Debug.LogError("same base Id or same gid"+e);
				}
			}
		}
		return itemVoList;
	}

	public List<DeckItemVO> GetItemList()
	{
		return itemVoList;
	}

	public void AddItemToList(DeckItemVO vo)
	{
		// The item is added to the list even when it is null or its keys collide. Only the maps
		// skip it.
		itemVoList.Add(vo);
		#region Add to dictionary , and check aviable.
		if(vo != null)
		{
			try
			{
				itemDic.Add(vo.gid,vo);
				baseItemDic.Add(vo.baseId,vo);
			}
			catch(Exception e)
			{
				FC.Debug.LogError("same base Id or same gid"+e);
			}
		}
		#endregion
	}
	
	public int GetFullColumnNum()
	{
		int num = 0;
		foreach(var column in tableData)
		{
			if(column.IsFullColumn())
			{
				++num;
			}
		}
		return num;
	}
	
	public bool InTable(int gid)
	{
		return itemDic.ContainsKey(gid);
	}
	
	public bool BaseIdInTable(int baseId)
	{
		return baseItemDic.ContainsKey(baseId);
	}
}
