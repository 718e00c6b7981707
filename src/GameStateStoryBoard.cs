/*
 * Plays a short intro story of three pages. Each page's text is typed out by a print writer over
 * its own background. A tap while the text is still typing completes the text. A tap after that
 * moves to the next page, and after the last page it goes to "FactionSelect". On entry it also
 * sets the loading progress to full and starts the intro music.
 */
using UnityEngine;
using FC;
using FC.State;
using FC.Net;
using FC.DS;
using FC.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameStateStoryBoard : GameState
{
	public const string StateName = "StoryBoard";
	public override string id { get { return StateName; } }
	public virtual bool IsStatic { get { return false; } }
	
	int currIndex = 0;
	
	class StoryInfo {
		public string stringID;
		public string bg;
		
		public StoryInfo(string stringKey, string bgname)
		{
			stringID = stringKey;
			bg = bgname;
		}
	}
	
	/// <summary>
	/// The array order is the page order. Each entry holds a localized string key and a background
	/// art path.
	/// </summary>
	StoryInfo[] stories = new StoryInfo[]{
		new StoryInfo("faction1.story1", "Art/FTE/bg/01"),
		new StoryInfo("faction1.story2", "Art/FTE/bg/02"),
		new StoryInfo("faction1.story3", "Art/FTE/bg/03")
	};

	UINode storyText;
	UIPrintWriter storyPinter;
	
	override public void Initialize()
	{
	}

	override public void Dispose()
	{
		base.Dispose();
	}

	override public bool OnNetEvent(string id, JToken data)
	{
		return false;
	}

	override protected void OnEnter(System.Object data)
	{
		GameStateLoading.progress = 1.0f;
        GameStateLoading.smooth = 0.1f;

        UIScreen screen = CreateScreen(StateName);
        
        PushScreen(screen);
		
		// Makes the whole screen clickable, so a tap anywhere on it runs OnClick.
		screen.click = true;
		UIEventListener.Get(screen.gameObject).onClick = OnClick;
		
		storyText = screen.GetUINode("ID_StoryString");
		// A new writer component is added to the text node on each entry.
		storyPinter = storyText.gameObject.AddComponent<UIPrintWriter>();
		
		currIndex = 0;
		
		SoundHelper.PlayBG("MUS/FTE");
		
		DisableState("menu");
	}
	
	override protected void OnLeave()
	{			
		PopScreen();
	}

	override protected void OnShow()
	{				
		// Shows the page at currIndex, which OnEnter has reset to 0.
		UpdateStep();
	}
	
	void OnClick(GameObject obj)
	{
		// A first tap during typing only completes the text and does not move on.
		if (!storyPinter.IsFinished())
		{
			storyPinter.Finish();
			return;
		}
		
		currIndex ++;
		// On the third page, index 2 becomes 3, which equals Length, so the state switches to
		// faction select.
		if (currIndex >= stories.Length)
		{
			GotoState("FactionSelect");
			return;
		}
		
		UpdateStep();
	}
	
	void UpdateStep()
	{
		storyPinter.SetText(StringUtil.GetString(stories[currIndex].stringID));
        SoundHelper.PlaySFX("SFX/FTE/Scroll");
		ActiveState("Background", stories[currIndex].bg);
	}
}
