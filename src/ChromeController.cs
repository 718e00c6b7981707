/*
 * Builds a 3D display of three leader figures in a scene and handles clicks on them. InitChrome
 * stores the scene, data store and camera, and adds a UI camera so 3D objects receive events. It
 * then creates a root turned toward the camera and scaled 1.3, with three member objects at fixed
 * offsets. Each member is linked to leaders[i] in the store. A click opens the party screen and
 * may also open a card profile.
 */
using UnityEngine;



using System.Collections.Generic;

using FC.DS;

using FC.UI;

using Newtonsoft.Json.Linq;



public class ChromeController : UIDataLink
{
    private FC.Scene.SceneController scene_;
    private Camera camera_;
    private DataStore dataStore_;
    private GameObject originRoot;

    /// <summary>
    /// Static, so these values are shared by every instance.
    /// </summary>
    public static float timeFactor = 1.0f;
    public static float smoothTime = 0.3f;
    public static Vector3 Leader1_Pos = new Vector3(0.14f, 0f, 0f);
    public static Vector3 Leader2_Pos = new Vector3(0.82f, 0f, -1.4f);
    public static Vector3 Leader3_Pos = new Vector3(0.82f, 0f, 1.4f);

    private float originRot = 90.0f;

    List<Vector3> LeaderPosList = new List<Vector3>();


    public void InitChrome(FC.Scene.SceneController sc, DataStore ds)
    {
        scene_ = sc;
        dataStore_ = ds;
        camera_ = sc.camera;

        FC.UI.UICamera uicamera = camera_.gameObject.AddComponent<FC.UI.UICamera>();
        uicamera.eventType = FC.UI.UICamera.EventType.UI_3D;

        originRoot = new GameObject("root");
        // LookAt, then zero pitch and add 90 degrees of yaw: the root faces the camera
        // horizontally, turned a quarter. For example, a yaw of 30 becomes 120.
        originRoot.transform.LookAt(camera_.transform.position);
        Vector3 angle = originRoot.transform.localEulerAngles;
        angle.x = 0f;
        angle.y = originRot + angle.y;
        originRoot.transform.localEulerAngles = angle;
        FC.Util.Parent(sc.gameObject, originRoot);
        Vector3 scale = new Vector3(1.3f, 1.3f, 1.3f);
        originRoot.transform.localScale = scale;

        // Indexes 0 to 2 give the offsets for member0 to member2.
        LeaderPosList.Add(Leader1_Pos);
        LeaderPosList.Add(Leader2_Pos);
        LeaderPosList.Add(Leader3_Pos);

        for (int i = 0; i < 3; ++i)
        {
            GameObject go = new GameObject("member" + i);
            FC.Util.Parent(originRoot, go);
            go.transform.localPosition = LeaderPosList[i];
            // Binds the figure to the store path leaders[i] and passes clickFigure as its click
            // handler.
            BattleFigure.Link(go, dataStore_.id,
                    string.Format("leaders[{0}]", i),
                    camera_, 1.4f, 1.5f, true, false, clickFigure);
        }

    }

    private void clickFigure(object data)
    {
        // The party screen is pushed on every click. The profile opens only outside FTE, before
        // stage 6 is complete, and when the card has combos.
        FC.Facade.Instance.stateManager.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
		GameStateFTE fte = FC.Facade.Instance.stateManager.GetState("FTE") as GameStateFTE;
		if (!GameStateFTE.IsInFte && !fte.IsStageComplete(6) )
		{
			// The click data is used as a DeckItemVO, and its baseId selects the combo list.
			var itemData = data as DeckItemVO;
			var comboList = GDSUtil.GetComboListByCardID(itemData.baseId);

			bool enable = (comboList != null) && (comboList.Count > 0);
			if (enable)
			{
				GameStateCardProfile.ShowCardProfile(data, true);
			}
		}
    }


}
