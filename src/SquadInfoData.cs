/*
 * Holds the figures shown for one deck column (squad). Calculate takes the HP and attack totals
 * from the column, the lock, rank, clan and flag from DeckProxy, and the team combos from the
 * column's non-empty card slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class SquadInfoData
{
	public SquadInfoData()
	{
	}

	public void Calculate(DeckColumnData data, int columnIndex)
	{
		this.Hp = data.CaculateSquadProperty("HP");
		this.Atk = data.CaculateSquadProperty("ATK");
		this.locked = DeckProxy.GetInstance().IsSquadLocked(columnIndex);
		// One-based for display: column 0 is shown as 1.
		this.index = columnIndex + 1;
		List<DeckItemVO> list = new List<DeckItemVO>();
		foreach (DeckColumnItemData deckColumnItemData in data.itemDatas)
		{
			if (deckColumnItemData.cardData != null)
			{
				list.Add(deckColumnItemData.cardData);
			}
		}
		this.teamCombo = GDSUtil.CaculateCombos(list);
		// Only the first four combos are kept. A null result from the combo calculation stays
		// null.
		if (this.teamCombo != null && this.teamCombo.Count > 4)
		{
			this.teamCombo = this.teamCombo.GetRange(0, 4);
		}
		if (columnIndex == 0)
		{
			this.isLeader = true;
		}
		else
		{
			this.isLeader = false;
		}
		this.squadRank = DeckProxy.GetInstance().GetSquadRankByStar(columnIndex);
		this.squadClan = DeckProxy.GetInstance().GetSquadClan(columnIndex);
		this.squadFlag = DeckProxy.GetInstance().GetSquadFlag(columnIndex);
	}

	public int Hp;

	public int Atk;

	public bool locked;

	public int index;

	public bool isLeader;

	public int squadClan;

	public int squadFlag;

	public List<ComboItemVO> teamCombo;

	/// <summary>
	/// Stays -1 until Calculate has run.
	/// </summary>
	public int squadRank = -1;
}
