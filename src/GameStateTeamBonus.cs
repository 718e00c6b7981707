/*
 * Shows one team bonus (combo) as an overlay. Because HidePrevious is false, the state underneath
 * stays visible. The ComboItemVO passed on entry goes into this state's own data store, and the
 * close button pops the state. ResetData swaps the combo shown while the state is open. The store
 * exists only between OnEnter and OnLeave.
 */
using FC.State;
using FC.UI;
using UnityEngine;

public class GameStateTeamBonus : GameState
{
	public GameStateTeamBonus()
	{
	}

	public override string id
	{
		get
		{
			return "TeamBonus";
		}
	}

	public override void Initialize()
	{
	}

	public override bool HidePrevious
	{
		get
		{
			return false;
		}
	}

	private void RegisterDataStore()
	{
		base.CreateDataStoreClass<ComboItemVO>("DataStore_TeamBonus");
		GameState.GetDataStore("DataStore_TeamBonus").SetValue(string.Empty, this.comboVO);
	}

	private void UnRegisterDataStore()
	{
		base.DeleteDataStore("DataStore_TeamBonus");
	}

	/// <summary>
	/// Null data shows nothing. Data of another type falls back to a combo kept from an earlier
	/// entry, and if there is none, nothing is shown.
	/// </summary>
	protected override void OnEnter(object data)
	{
		if (data == null)
		{
			return;
		}
		if (data is ComboItemVO)
		{
			this.comboVO = (data as ComboItemVO);
		}
		if (this.comboVO == null)
		{
			return;
		}
		this.RegisterDataStore();
		UIScreen screen = base.CreateScreen(this.id);
		TeamBonusDataLink.DataLink(screen, "DataStore_TeamBonus", string.Empty);
		UINode closeNode = screen.GetUINode("close");
		UIEventListener listener = UIEventListener.Get(closeNode.gameObject);
		listener.onClick = new UIEventListener.VoidDelegate(this.Close);
		GameState.DisableState("menu");
		base.PushScreen(screen, 10);
	}

	private void Close(GameObject obj)
	{
		base.PopState();
	}

	protected override void OnLeave()
	{
		this.UnRegisterDataStore();
	}

	protected override void OnPaused()
	{
	}

	/// <summary>
	/// The store must already exist, so this works only between a successful OnEnter and OnLeave.
	/// </summary>
	public void ResetData(ComboItemVO data)
	{
		this.comboVO = data;
		GameState.GetDataStore("DataStore_TeamBonus").SetValue(string.Empty, this.comboVO);
	}

	public const string StateName = "TeamBonus";

	public const string DataStore_TeamBonus = "DataStore_TeamBonus";

	private ComboItemVO comboVO;
}
