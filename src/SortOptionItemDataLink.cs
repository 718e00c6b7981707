/*
 * Drives one entry of the card sort menu. When its store changes, it shows the entry's label and
 * an up or down arrow, and a click re-emits the entry itself as Event_ItemClick. ReSort applies
 * the entry's property and direction to a card list through DeckProxy. GetSortOptions builds the
 * shared list of entries once.
 */
using FC;
using FC.DS;
using FC.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SortOptionItemDataLink : UIDataLink
{
	public override void OnDataChanged(DataStore ds)
	{
		UINode node = base.GetComponent<UINode>();
		if (node == null)
		{
			return;
		}
		UILabel tipLabel = node.GetUINode("tip") as UILabel;
		UINode descNode = node.GetUINode("desc");
		UINode ascNode = node.GetUINode("asc");
		UINode itemNode = node.GetUINode("sortOptionItem");
		if (ds != null)
		{
			this.data = (ds.GetValue(base.dataPath) as SortOptionItemDataLink.SortOptionItem);
			tipLabel.SetData(this.data.context);
			// Entries sorted by timestamp or clan_ show neither arrow. Every other entry shows
			// exactly one, following isDesc.
			if (this.data.prop == "timestamp" || this.data.prop == "clan_")
			{
				descNode.gameObject.SetActive(false);
				ascNode.gameObject.SetActive(false);
			}
			else
			{
				descNode.gameObject.SetActive(this.data.isDesc);
				ascNode.gameObject.SetActive(!this.data.isDesc);
			}
		}
		UIEventListener listener = UIEventListener.Get(itemNode.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(this.OnClickItem);
		// Storing this link as the parameter lets OnClickItem get it back from the clicked object.
		UIEventListener.Get(itemNode.gameObject).parameter = this;
	}

	private void OnClickItem(GameObject obj)
	{
		SortOptionItemDataLink sortOptionItemDataLink = UIEventListener.Get(obj).parameter as SortOptionItemDataLink;
		base.actions.Emit<SortOptionItemDataLink>("Event_ItemClick", sortOptionItemDataLink);
	}

	/// <summary>
	/// An empty property falls back to "star". The direction is taken from the entry unchanged.
	/// </summary>
	public void ReSort(List<DeckItemVO> elements)
	{
		try
		{
			string prop;
			if (string.IsNullOrEmpty(this.data.prop))
			{
				prop = "star";
			}
			else
			{
				prop = this.data.prop;
			}
			bool isDesc = this.data.isDesc;
			DeckProxy.GetInstance().TwiceSort2(elements, prop, isDesc);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// The list is built on the first call and cached in a static field, so its texts are localized
	/// once. It has nine entries: date in descending order only, then HP, ATK, cost and star in
	/// descending order, then the same four in ascending order.
	/// </summary>
	public static List<SortOptionItemDataLink.SortOptionItem> GetSortOptions()
	{
		if (SortOptionItemDataLink.options == null)
		{
			SortOptionItemDataLink.options = new List<SortOptionItemDataLink.SortOptionItem>();
			string dateText = StringUtil.GetString("deck.sortby.date", new object[0]);
			string hpText = StringUtil.GetString("deck.sortby.hp", new object[0]);
			string atkText = StringUtil.GetString("deck.sortby.atk", new object[0]);
			string starText = StringUtil.GetString("deck.sortby.star", new object[0]);
			string costText = StringUtil.GetString("deck.sortby.cost", new object[0]);
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(dateText, "timestamp", true));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(hpText, "HP", true));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(atkText, "ATK", true));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(costText, "cost", true));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(starText, "star", true));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(hpText, "HP", false));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(atkText, "ATK", false));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(costText, "cost", false));
			SortOptionItemDataLink.options.Add(new SortOptionItemDataLink.SortOptionItem(starText, "star", false));
		}
		return SortOptionItemDataLink.options;
	}

	private static List<SortOptionItemDataLink.SortOptionItem> options;

	public SortOptionItemDataLink.SortOptionItem data;

	public const string Event_ItemClick = "Event_ItemClick";

	public const string DataStore_SortOptions = "DataStore_SortOptions";

	/// <summary>
	/// context is the label shown, prop is the key handed to the sort, and isDesc is the direction.
	/// </summary>
	public class SortOptionItem
	{
		public SortOptionItem(string v_context, string v_prop, bool v_isDesc)
		{
			this.context = v_context;
			this.prop = v_prop;
			this.isDesc = v_isDesc;
		}

		public string context;

		public string prop;

		public bool isDesc;
	}
}
