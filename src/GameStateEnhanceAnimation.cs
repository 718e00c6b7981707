using System.Collections;
using FC;
using FC.Scene;
using FC.State;
using UnityEngine;

/// <summary>
/// Plays the enhance in the reveal scene, then goes on to the result screen: the enhance screen
/// puts it in its own place with the server's result (new card, old card, number of cards fed),
/// and it hands the same result to "enhanceResult". The twin of GameStateEvolveAnimation.
/// </summary>
public class GameStateEnhanceAnimation : GameState
{
    public const string StateName = "enhanceAnimation";

    public const string DataStore_EnhanceAnimation = "DataStoreEnhanceAnimation";

    private GameStateEnhanceResult.EnhanceResultData resultData;

    public override string id
    {
        get { return StateName; }
    }

    public override void Initialize()
    {
    }

    private void RegisterDataStore()
    {
        CreateDataStoreClass<GameStateEnhanceResult.EnhanceResultData>(DataStore_EnhanceAnimation);
    }

    private void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_EnhanceAnimation);
    }

    /// <summary>
    /// Publishes the result before the scene loads, so the figures linked later can read oldCard
    /// and newCard from the store. Without a result the state goes straight to the result screen.
    /// </summary>
    protected override void OnEnter(object data)
    {
        RegisterDataStore();
        resultData = data as GameStateEnhanceResult.EnhanceResultData;
        GameState.GetDataStore(DataStore_EnhanceAnimation).SetValue(string.Empty, resultData);
        if (resultData == null)
        {
            GameState.GotoState("enhanceResult", null);
            return;
        }
        Coroutines.Run(LoadScene("summon", OnSceneStart));
    }

    protected override void OnShow()
    {
        // Hides the shared menu and background while the full-screen scene plays.
        GameState.DisableState("Background");
        GameState.DisableState("menu");
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        UnloadScene("summon");
    }

    /// <summary>
    /// The old card shows at 1 s, the fed cards' effect plays once for each of them, then the
    /// enhanced card shows and the result screen follows 1.2 s later.
    /// </summary>
    private void OnSceneStart(SceneController sc)
    {
        Coroutines.Run(PlayEnhanceAnim(sc));
    }

    private IEnumerator PlayEnhanceAnim(SceneController sc)
    {
        GameObject mountPoint = sc.GetMountPoint("FigureAnim");
        yield return new WaitForSeconds(1f);
        BattleFigure oldFigure = BattleFigure.Link(mountPoint, DataStore_EnhanceAnimation, "oldCard", sc.camera, 1.4f, 1.5f);
        int feeds = Mathf.Max(1, resultData.selectedCardsCount);
        for (int i = 0; i < feeds; i++)
        {
            SoundHelper.PlaySFX("SFX/Piece/Enhance");
            yield return Coroutines.Run(sc.PlayAnimation("LOTR_Enhance"));
        }
        if (oldFigure != null)
        {
            oldFigure.gameObject.SetActive(false);
        }
        BattleFigure.Link(mountPoint, DataStore_EnhanceAnimation, "newCard", sc.camera, 1.4f, 1.5f);
        yield return new WaitForSeconds(1.2f);
        // Only while this state is still the one on top: leaving early stops the hand-over.
        if (isMyInTop())
        {
            GameState.GotoState("enhanceResult", resultData);
        }
    }
}
