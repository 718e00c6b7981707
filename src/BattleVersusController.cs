/*
 * Sets up the versus screen: InitVersus stores the scene, data store and root record and looks up
 * the "left" and "right" mount points and the camera. It must run before InitFigures, which spawns
 * the same figure model twice and binds each copy to a BattleFigure with no data path.
 * PlayVSAnimation waits one frame and then raises EventOnEnterBattle for listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.UI;
using FC.DS;
using FC.Scene;
using Newtonsoft.Json.Linq;


public class BattleVersusController : UIDataLink
{
    public const string EventOnEnterBattle = "EventOnEnterBattle";
    
    private SceneController scene_;
    private Camera camera_;
    
    private DataStoreJson dataStore_;
    private JObject data_;

    public const string CoroutineTag = "Versus";
    
    private GameObject leftRoot;
    private GameObject rightRoot;

    public static float timeFactor = 1f;
	public static float smoothTime = .3f;

    private float originRotL;
    private float originRotR;

    private float destRotL;
    private float destRotR;

    private BattleFigure leftFigure_;

    private BattleFigure rightFigure_;


    public void InitVersus(SceneController sc,DataStoreJson ds)
    {
        scene_ = sc;
        dataStore_ = ds;
        // An empty key reads the store's root value, taken as an object.
        data_ = ds.GetValue(string.Empty) as JObject;

        leftRoot = sc.GetMountPoint("left");
        rightRoot = sc.GetMountPoint("right");
        camera_ = sc.camera;
    }
    
    public void InitFigures()
    {
        GameObject obj = Assets.Load("Art/Card/model/figure001") as GameObject;
        
        GameObject old = Object.Instantiate(obj) as GameObject;
        Util.Parent(leftRoot,old);
        // Each copy is doubled in size and set 2 units forward from its mount point.
        old.transform.localScale = Vector3.one*2;
        old.transform.localPosition = Vector3.forward*2;
        leftFigure_ = BattleFigure.Link(old,string.Empty,string.Empty,camera_,1.4f,1.5f,true,false);
        
        old = Object.Instantiate(obj) as GameObject;
        Util.Parent(rightRoot,old);
        old.transform.localScale = Vector3.one*2;
        old.transform.localPosition = Vector3.forward*2;
        rightFigure_ = BattleFigure.Link(old,string.Empty,string.Empty,camera_,1.4f,1.5f,true,false);
    }

    public IEnumerator PlayVSAnimation()
    {
        // Waits one frame before raising the event.
        yield return null;

        // Play VS Animation
        actions.Emit(EventOnEnterBattle);
    }
}
