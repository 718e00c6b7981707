/*
 * Shows a connecting screen in the Connecting group while counted network requests are
 * outstanding. OnNetRequest counts only requests with needRetry set whose ConnectingMask data is
 * not "false". A true pushIn raises a reference count and pushes the screen when this state is not
 * on top, a false one lowers it, and the group is cleared once the count is back at zero.
 */
using UnityEngine;
using FC.UI;

namespace FC.State
{
	public class GameStateConnecting : GameState
	{
		public const string StateName = "connecting";

		public override string id {
			get { return StateName; }
		}
		
		public override bool IsStatic {
			get { return true; }
		}

		public override void Initialize ()
		{
			Facade.Instance.emitter.On<bool>("OnConnecting", OnConnecting);
            Facade.Instance.emitter.On<Net.Request,bool> ("OnNetRequest", OnNetRequest);
		}

        void OnNetRequest(Net.Request req, bool pushIn)
        {
            if (NeedShowLoading(req))
            {
                CheckConnecting(pushIn);
            }
        }

        bool NeedShowLoading(Net.Request req)
        {
            return req.needRetry && req.GetData<string>("ConnectingMask") != "false";
        }
		void OnConnecting(bool connect)
		{
		}
		int mRefCount = 0;
        void CheckConnecting(bool connect)
        {
            Debug.LogError("================== GameStateConnecting.OnConnecting:" + connect + " Current Ref:" + mRefCount);
            if (connect)
            {
                mRefCount++;
                if (GetTopStateName() != StateName)
                {
                    PushScreen(CreateScreen(StateName), UIScreenIndex.Connecting);
                }
            }
            else
            {
                mRefCount--;
                // Clamped so an unmatched end never drives the count below zero; for example 0
                // becomes -1, is reset to 0, and the next start brings it to 1.
                if (mRefCount < 0)
                {
                    mRefCount = 0;
                }
                if (mRefCount == 0)
                {
                    ClearScreenGroup(UIScreenIndex.Connecting);
                }
            }
        }


	}
}
