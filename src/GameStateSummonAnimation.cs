/*
 * Plays the summon reveal. On enter it writes the reply to "DataStoreGachaResult", pushes an
 * overlay with a click catcher and loads the "summon" scene. When the scene starts, a coroutine
 * reveals each entry of "assets" in turn with an effect and links a figure at the mount point.
 * Clicking during the reveal sets Time.timeScale to 10 to fast-forward, and the scale is set back
 * to 1 after each figure and on leave. Several results then go to the summon result state; a
 * single result opens its card profile, and awards are shown when that profile closes.
 */
using FC.State;
using FC.Scene;
using FC.UI;
using FC;
using FC.DS;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Time = UnityEngine.Time;

public class GameStateSummonAnimation : GameState
{
    public const string	StateName				= "summonAnimation";
    
    /// <summary>
    /// True only between scene start and the end of the reveal loop; OnClick ignores clicks while
    /// it is false.
    /// </summary>
    private bool		isEffect;
    JObject				data_;
    SceneController		m_sc;
    
    public override string id
    {
        get { return StateName; }
    }
    
    public override void Initialize()
    {
    }
    
    protected override void OnEnter( object data)
    {
        isEffect = false;
        UIScreen screen = CreateScreen( "SummonAni");
        
        UINode refNode = screen.GetUINode("Click" );
        UIEventListener.Get(refNode.gameObject).onClick = OnClick;
        
        JObject result = data as JObject;
        data_ = result;
        // This is the store GameStateSummonResult creates in Initialize and later reads for the
        // result list and rewards.
        DataStore ds = GetDataStore("DataStoreGachaResult");
        ds.SetValue(string.Empty, data);
        
        PushScreen( screen, 10 );
        
        Coroutines.Run(LoadScene("summon", OnSceneStart));
    }
    
    protected override void OnShow()
    {
        SetMenuAndBackground();
    }
    
    private void SetMenuAndBackground()
    {
        DisableState("Background");        
        DisableState( "menu" );
    }
    
    protected override void OnLeave()
    {
        // Restores normal speed in case the state is left while a click had set it to 10.
        Time.timeScale = 1f;
        
        PopScreen(10);
        UnloadScene("summon");
    }
    
    void OnSceneStart(SceneController sc) {
        m_sc = sc;
        isEffect = true;
        Coroutines.Run( PlayerGachaAnim(sc ) );
    }
    
    System.Collections.IEnumerator PlayerGachaAnim( SceneController sc )
    {
        // Waits one frame before reading the result data.
        yield return null;
        
        if (null == data_)
        {
            yield break;       
        }
        JArray figureList = data_.SelectToken("assets") as JArray;
        if (null == figureList || figureList.Count <= 0)
        {
            yield break;       
        }
        
        UnityEngine.GameObject mp = sc.GetMountPoint("FigureAnim");
        
        BattleFigure figure = null;
        for(int i = 0; i < figureList.Count; ++i)
        {
            SoundHelper.PlaySFX("SFX/Summon/Reveal");
            yield return Coroutines.Run(  sc.PlayAnimation("Gacha_FX", 0f, null, 0.5f) );
            
            if (null != figure)
                figure.gameObject.SetActive(true);
            
            // Links the figure for asset i from its "extra" object in the result store, for
            // example "assets[2].extra".
            figure = BattleFigure.Link(mp, "DataStoreGachaResult", "assets["+i+"].extra",
                                                sc.camera, 1.78f, 1f, true, false);
            
            //auto hide new fig
            yield return Coroutines.Run( sc.PlayAnimation("Gacha_FX", 0.5f, null, 1f) );
            
            // Normal speed is restored after each reveal, so a fast-forward click speeds up only
            // the current reveal.
            Time.timeScale = 1f;
            
            yield return new WaitForSeconds(0.5f);

            // Every figure but the last is hidden after its half-second hold. With 3 assets,
            // figures 0 and 1 are hidden and figure 2 stays on screen.
            if (null != figure && i != (figureList.Count - 1))
            {
                figure.gameObject.SetActive(false);
            }
        }
        
        yield return new WaitForSeconds( 0.1f );

        Time.timeScale = 1f;
        
        yield return new WaitForSeconds( 0.1f );
        
        isEffect = false;
        
        //go to new state
        if (figureList.Count > 1)
        {
            // More than one asset goes to summonResult with the full reply. Exactly one asset
            // opens its card profile, built from assets[0].extra.
            GotoState( "summonResult", data_ );
        }
        else
        {
            GameStateCardProfile.ShowCardProfile_Goto(new CardProfileData() {
                item = JSON.ParseObject<DeckItemVO>(figureList[0]["extra"].ToString()),
                isAnimationEnable = true
            });

            // Set after the profile opens, so closing it runs ShowAward on the stored result.
            GameStateCardProfile.closeCallback = CloseCardProfile;
        }
    }

    void CloseCardProfile()
    {
        GameStateSummonResult.ShowAward();
    }
    
    private void OnClick( UnityEngine.GameObject obj )
    {
        if( !isEffect )
            return;
        
        //fast
        Time.timeScale = 10f;
    }
}
