/*
 * Shows a city-event reward dialog from the JToken passed on entry. That token is stored at the
 * root of its data store, so the reward list binds to "rewards" and the score label and coin
 * texture read "newScore" and "scoreId". Pressing OK reports the quest action finished, then pops
 * the state.
 */
using UnityEngine;
using FC;
using FC.UI;
using FC.DS;
using FC.State;
using Newtonsoft.Json.Linq;
using Debug = FC.Debug;

public class CityEventGenRewardDialogState : GameState
{
    
    public static string StateName = "cityevent_genrewarddialog";
    public string DataStore_CityEventGetReward = "ds_cityevent_getrewarddialog";
    
    public override string id{get{return StateName;}}
    
    public override bool HidePrevious{get{return false;}}
    
    public override void Initialize()
    {
        CreateDataStoreJson(DataStore_CityEventGetReward);
    }
    
    protected override void OnEnter(object data = null)
    {
    	JToken rewardJson = data as JToken;
        GetDataStore(DataStore_CityEventGetReward).SetValue(string.Empty,rewardJson );
	    
	    var screen = CreateScreen(id);
	    
		var selectNode = screen.GetUINode("normalRankTab");
		selectNode = screen.GetUINode("OKButton");
        UIEventListener.Get(selectNode.gameObject).onClick = OnOK;
			
		selectNode = screen.GetUINode("RewardItemList");
		var grid = selectNode as UIGrid;
		grid.useCenterAlign = true;
		CommonItemListDataLink.Link(selectNode,DataStore_CityEventGetReward,"rewards");
        // The menu state stays off while this dialog is shown.
        GameState.DisableState("menu");
        
        var txt = screen.GetUINode("CoinValue") as UILabel;
        txt.text = rewardJson.Value<string>("newScore");
        var tex = screen.GetUINode("coinTexture") as UITexture;
        tex.SetOTAData(UIHelper.GetCityEventOTAPath(rewardJson.Value<int>("scoreId")));
        PushScreen(screen, 10);
    }
    protected override void OnLeave() {
        
    }
    protected override void OnPaused() {
        
    }
    protected override void OnContinued(string prevID) {
	}
	
	private void OnOK(GameObject go){
		QuestEventMgr.Instance.ActionFinished();
		PopState();
	}
}
