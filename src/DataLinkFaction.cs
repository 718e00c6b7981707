/*
 * Binds one faction entry from a data store to a UI node. When its data changes, it keeps the
 * FactionInfo and writes its factionName into the "RaceName" child. A click on the node emits
 * "selectFaction" with the last FactionInfo received. Link reuses or adds the component, sets the
 * store id and path, then syncs.
 */
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;


public class DataLinkFaction : UIDataLink
{
	protected UINode node_;
	private GameStateFaction.FactionInfo data_;

	public override void OnDataChanged(object data)
	{
		if (this.node_ == null)
		{
			this.node_ = base.gameObject.GetComponent<UINode>();
		}
		if (this.node_ == null)
		{
			return;
		}
		if (data == null)
		{
			return;
		}
		GameStateFaction.FactionInfo factionInfo = data as GameStateFaction.FactionInfo;
		if (factionInfo == null)
		{
			return;
		}
		// Kept for OnClickItem, so a click before any FactionInfo arrives emits null.
		this.data_ = factionInfo;
		UINode uINode = this.node_.GetUINode("RaceName");
		uINode.SetData(factionInfo.factionName);
	}

	public static DataLinkFaction Link(UINode go, string dsID, string path)
	{
		DataLinkFaction dataLinkFaction = go.GetComponent<DataLinkFaction>();
		if (dataLinkFaction == null)
		{
			dataLinkFaction = go.gameObject.AddComponent<DataLinkFaction>();
		}
		dataLinkFaction.dataStoreID = dsID;
		dataLinkFaction.dataPath = path;
		dataLinkFaction.Sync();
		return dataLinkFaction;
	}

	private void Start()
	{
		if (this.node_ == null)
		{
			this.node_ = base.gameObject.GetComponent<UINode>();
		}
		if (this.node_ == null)
		{
			return;
		}
		UIEventListener.Get(this.node_.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnClickItem);
	}

	private void OnClickItem(GameObject obj)
	{
		base.actions.Emit<GameStateFaction.FactionInfo>("selectFaction", this.data_);
	}
}
