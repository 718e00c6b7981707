/*
 * Plays the evolve animation. OnEnter publishes the EvolveResultData to "DataStoreEvolveResult"
 * and loads the "summon" scene. Once the scene starts, two coroutines run side by side. One shows
 * the father and mother cards after 2 s and plays the scene animation. The other shows the new
 * card at 3 s, hides the "evolve" mount point, and moves to "evolveResult" about 1.2 s later. The
 * menu and background are disabled while this state shows, and OnLeave deletes the store and
 * unloads the scene.
 */
using System.Collections;
using FC;
using FC.Scene;
using FC.State;
using FC.UI;
using UnityEngine;
public class GameStateEvolveAnimation : GameState
{
	public const string StateName = "evolveAnimation";

	private GameStateEvolveResult.EvolveResultData resultData;

	public override string id
	{
		get
		{
			return "evolveAnimation";
		}
	}

	public override void Initialize()
	{
	}

	private void RegisterDataStore()
	{
		CreateDataStoreClass<GameStateEvolveResult.EvolveResultData>("DataStoreEvolveResult");
	}

	private void UnRegisterDataStore()
	{
		DeleteDataStore("DataStoreEvolveResult");
	}

	protected override void OnEnter(object data)
	{
		RegisterDataStore();
		if (data is GameStateEvolveResult.EvolveResultData)
		{
			resultData = (data as GameStateEvolveResult.EvolveResultData);
		}
		// Published even when the data was not an EvolveResultData. In that case the earlier
		// value, or null, is stored, and both coroutines do nothing while it is null.
		GameState.GetDataStore("DataStoreEvolveResult").SetValue(string.Empty, resultData);
		Coroutines.Run(LoadScene("summon", OnSceneStart));
	}

	protected override void OnShow()
	{
		SetMenuAndBackground();
	}

	private void SetMenuAndBackground()
	{
		GameState.DisableState("Background");
		GameState.DisableState("menu");
	}

	protected override void OnLeave()
	{
		UnRegisterDataStore();
		UnloadScene("summon");
	}

	private void OnSceneStart(SceneController sc)
	{
		FC.Debug.Log("Loading scene ok");
		// Both coroutines start at once, so their waits count from scene start: parent figures at
		// 2 s, new card at 3 s, state change at about 4.2 s.
		Coroutines.Run(PlayerUpgradeAnim(sc));
		Coroutines.Run(PlayerResultAnim(sc));
	}

	private IEnumerator PlayerUpgradeAnim(SceneController sc)
	{
		if (resultData != null)
		{
			GameObject mountPoint = sc.GetMountPoint("FigureAnim");
			GameObject emptyPoint = sc.GetMountPoint("evolve");
			yield return new WaitForSeconds(2f);
			BattleFigure.Link(mountPoint, "DataStoreEvolveResult", "fatherCard", sc.camera, 1.4f, 1.5f);
			BattleFigure.Link(emptyPoint, "DataStoreEvolveResult", "motherCard", sc.camera, 1.4f, 1.5f);
			yield return Coroutines.Run(sc.PlayAnimation("LOTR_Evlove"));
		}
	}

	private IEnumerator PlayerResultAnim(SceneController sc)
	{
		if (resultData != null)
		{
			yield return new WaitForSeconds(2.5f);
			SoundHelper.PlaySFX("SFX/Piece/Evolve");
			yield return new WaitForSeconds(0.5f);
			GameObject mountPoint = sc.GetMountPoint("FigureAnim");
			BattleFigure.Link(mountPoint, "DataStoreEvolveResult", "newCard", sc.camera, 1.4f, 1.5f);
			GameObject emptyPoint = sc.GetMountPoint("evolve");
			// Unity's bool conversion is false both for a missing mount point and for a destroyed
			// one.
			if ((bool)emptyPoint)
			{
				emptyPoint.SetActive(false);
			}
			yield return new WaitForSeconds(1.2f);
			GameState.GotoState("evolveResult", resultData);
		}
	}
}
