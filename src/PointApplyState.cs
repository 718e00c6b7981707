/*
 * A dialog state lets the player split unspent points between AP and BP. OnEnter builds the
 * screen, wires the buttons, takes the available points from PlayerInfoUtil.points and starts both
 * allocations at zero. The plus and minus handlers keep each value at zero or more and their sum
 * within the available points, refreshing labels through OnAddChange. Save sends an
 * "allocatePoints" request and closes; close leaves without a request. Both end in Finish, which
 * pops the state and notifies QuestEventMgr.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;

public class PointApplyState : GameState {
        public const string StateName = "playeraddpoint";

    public override string id {
        get { return StateName; }
    }
    public override bool HidePrevious {
        get { return false; }
    }

    protected override void OnEnter(object data) {
        // The mask shown here is hidden in OnLeave with the same argument, and the screen is
        // popped with it too.
        QuestEventMgr.ShowMask(true, 0x00000012);
        UIScreen ret = CreateScreen(id);

        mApAddPoint = ret.GetUINode("ps_stamina_addpoint") as UILabel;
        mBpAddPoint = ret.GetUINode("ps_mana_addpoint") as UILabel;
        UINode btn = ret.GetUINode("ps_ap_add");
        UIEventListener.Get(btn.gameObject).onClick = this.OnAddAp;
        btn = ret.GetUINode("ps_ap_minus");
        UIEventListener.Get(btn.gameObject).onClick = this.OnSubAp;
        btn = ret.GetUINode("ps_bp_add");
        UIEventListener.Get(btn.gameObject).onClick = this.OnAddBp;
        btn = ret.GetUINode("ps_bp_minus");
        UIEventListener.Get(btn.gameObject).onClick = this.OnSubBp;
        btn = ret.GetUINode("ps_close_btn");
        UIEventListener.Get(btn.gameObject).onClick = this.OnClose;
        btn = ret.GetUINode("ps_save");
        UIEventListener.Get(btn.gameObject).onClick = this.OnSave;
        btn = ret.GetUINode("ps_stamina_nowpoint");
        // The current maximum AP and BP labels stay bound to the "playerinfo" store.
        UIGeneralNodeLink.Link(btn, "playerinfo", "maxAP");
        btn = ret.GetUINode("ps_mana_nowpoint");
        UIGeneralNodeLink.Link(btn, "playerinfo", "maxBP");
        btn = ret.GetUINode("ps_avalible_point");
        mAvilable = btn as UILabel;

        // The available points are read once per entry and not refreshed while the dialog is open.
        mAvalibalePoints = PlayerInfoUtil.points;
        mAvilable.text = mAvalibalePoints.ToString();

        mCurrentAp = 0;
        mCurrentBp = 0;
        OnAddChange();

        this.SetMenu0();
        PushScreen(ret, 0x00000012);
    }

    protected override void OnLeave() {
        QuestEventMgr.ShowMask(false, 0x00000012);
        this.PopScreen(0x00000012);
    }

    protected override void OnPaused() {


    }

    protected override void OnContinued(string prevID) {

    }

    public override bool OnNetEvent(string id, JToken data) {
        return false;
    }

    void SetMenu0() {
        DisableState("menu");
        DisableState("Background");
    }

    /// <summary>
    /// Increments first and rolls back if the sum would pass the limit: with 3 available, AP 2 and
    /// BP 1, one more AP makes 4 &gt; 3, so AP returns to 2 and the labels stay as they are.
    /// </summary>
    void OnAddAp(UnityEngine.GameObject go)
    {
        mCurrentAp += 1;
        if ((mCurrentAp + mCurrentBp) > mAvalibalePoints) {
            mCurrentAp -= 1;            
        } else {
            OnAddChange();
        }
    }

    void OnSubAp(UnityEngine.GameObject go)
    {
        // Below zero the value is clamped back to 0 without a refresh.
        mCurrentAp -= 1;
        if (mCurrentAp < 0) {
            mCurrentAp = 0;
        } else {
            OnAddChange();
        }
    }

    void OnAddBp(UnityEngine.GameObject go)
    {
        mCurrentBp += 1;
        if ((mCurrentBp + mCurrentAp) > mAvalibalePoints) {
            mCurrentBp -= 1;
        } else {
            OnAddChange();
        }
    }

    void OnSubBp(UnityEngine.GameObject go)
    {
        mCurrentBp -= 1;
        if (mCurrentBp < 0) {
            mCurrentBp = 0;
        } else {
            OnAddChange();
        }
    }

    /// <summary>
    /// If GetRequest returns null nothing is sent, but the dialog still closes; no response
    /// callback is given.
    /// </summary>
    void OnSave(UnityEngine.GameObject go)
    {
        Request req = GetRequest("allocatePoints");
       
        if (req != null)
        {
            req.AddData("AP", mCurrentAp.ToString());
            req.AddData("BP", mCurrentBp.ToString());
            GameState.SendRequest(req, null);
        }    
        Finish();   
    }

    void OnAddChange()
    {
        mApAddPoint.text = mCurrentAp.ToString();
        mBpAddPoint.text = mCurrentBp.ToString();

        // For example, 10 available minus 3 AP and 2 BP leaves 5; the result is clamped at 0.
        int nLeft = mAvalibalePoints - mCurrentAp - mCurrentBp;

        if (nLeft < 0) {
            nLeft = 0;
        }
      

        mAvilable.text = nLeft.ToString();        
    }
    /// <summary>
    /// Pops this state first, then reports the action finished to QuestEventMgr.
    /// </summary>
    void Finish() {
        PopState();
        QuestEventMgr.Instance.ActionFinished();        
    }

    void OnClose(UnityEngine.GameObject go)
    {
        Finish();   
    }

    UILabel mApAddPoint;
    UILabel mBpAddPoint;
    int mAvalibalePoints;
    int mCurrentAp;
    int mCurrentBp;
    UILabel mAvilable;
}
