/*
 * Shows a pop-up where the player chooses between creating and joining a guild, with creation
 * gated by the level that the received GuildVO requires. OnEnter builds the window over a mask
 * screen on the Window layer and wires three buttons, and OnLeave pops both screens. Create leaves
 * this state for GuildCreate and passes along the same GuildVO. Join sends a first-page
 * lookupGuild request, and OnNetEvent handles the reply by replacing this state with GuildJoin.
 * Both exits push the next state when questexplore is on the stack, and otherwise go to it
 * outright.
 */
using FC.State;
using FC.DS;
using FC.Net;
using FC;
using FC.UI;
using UnityEngine;
using Newtonsoft.Json.Linq;

class GameStateGuildGate : GameState
{
    public const string StateName = "GuildGate";
    private GuildVO guildData;
    private UINode createBtn;
    private UINode limitDesc;
    private UIScreen backMaskScreen;

    /// <summary>
    /// Shared with GameStateGuildJoin, which sends the same value in its own lookupGuild requests.
    /// </summary>
    public static int searchType = 1;
    /// <summary>
    /// GameStateGuildJoin also compares the length of each reply's guild list with this value to
    /// decide whether to append a show-more row.
    /// </summary>
    public static int LOOKUP_COUNT = 16;              // 加载玩家列表的时候，每次加载的数量

    public GameStateGuildGate()
    {
    }

    public override string id
    {
        get{ return StateName; }
    }

    public override bool HidePrevious
    {
	    get { return false; }
    }

	public override void Initialize()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

    protected override void OnEnter(object data)
	{
        guildData = data as GuildVO;
        // Without a GuildVO there is no required level to check, so the state removes itself at
        // once.
        if (guildData == null)
        {
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildGate!");
            PopState();
            return;
        }
        // The player's level is compared with the guild's needLevel. For example, level 9 against
        // needLevel 10 gives false, so the create button gets click set to false, shows its
        // pressed sprite, and its caption turns red.
        int diamond = PlayerInfoUtil.level;
        bool isMoreThanZero = diamond >= guildData.needLevel;
        UIScreen screen = CreateScreen(StateName);
        createBtn = screen.GetUINode("CreateBtn");
        if (createBtn != null)
        {
            createBtn.click = isMoreThanZero;
            UIEventListener listener = UIEventListener.Get(createBtn.gameObject);
            listener.onClick = OnClickCreateBtn;
            if (!isMoreThanZero)
            {
                UIButton button = createBtn as UIButton;
                button.sprite = button.pressedSprite;
            }
        }
        UINode joinBtn = screen.GetUINode("JoinBtn");
        if (joinBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(joinBtn.gameObject);
            listener.onClick = OnClickJoinBtn;
        }

        UINode closeBtn = screen.GetUINode("CloseBtn");
        if (closeBtn != null)
        {
            UIEventListener listener = UIEventListener.Get(closeBtn.gameObject);
            listener.onClick = OnClickCloseBtn;
        }
        
		string desc = StringUtil.GetString("guild.descriptions.new", guildData.needLevel);
        UILabel label = screen.GetUINode("Desc") as UILabel;
        label.SetData( desc );
		
		// new UI desc
		string popTitle = StringUtil.GetString("guild.CreateOrJoin.title");
		UILabel titleLabel = screen.GetUINode("title") as UILabel;
		titleLabel.SetData( popTitle );
		
		string createDesc = StringUtil.GetString( "guild.CreatOrJoin.create" );
		UILabel createLabel = screen.GetUINode( "create" ) as UILabel;
		createLabel.SetData( createDesc );
		if( !isMoreThanZero )
			createLabel.color = Color.red;
	
		string joinDesc = StringUtil.GetString( "guild.CreatOrJoin.join" );
		UILabel joinLabel = screen.GetUINode( "join" ) as UILabel;
		joinLabel.SetData( joinDesc );
		// end
		
        ShowMask(true);
        PushScreen(screen, ScreenLayers.Window);
	}

	protected override void OnLeave()
	{
        PopScreen(ScreenLayers.Window);
        ShowMask(false);
	}

    public override bool OnNetEvent(string id, JToken data)
	{
        switch (id)
        {
            case "lookupGuild":
                {
                    // A reply is consumed only while this state is shown; otherwise the method
                    // returns false and the event is not handled here.
                    if (!isShow) return false;
                    GuildLookupVO guildLookupData = JSON.ParseObject<GuildLookupVO>(data.ToString());
                    if (guildLookupData == null)
                    {
                        FC.Debug.Log("shit..the GuildLookupData is null..");
                        return false;
                    }
                    // The gate is popped before GuildJoin opens, so GuildJoin replaces it rather
                    // than stacking on top. GuildJoin is opened through GameStateDownload together
                    // with the crest OTA path.
                    PopState();
					if(IsStateInStack("questexplore") ) 
					{
						GameStateDownload.PushState(GameStateGuildJoin.StateName, guildLookupData, GuildCrestUtil.GetGuildCrestOtaPath());
					}
					else
					{
						GameStateDownload.GotoState(GameStateGuildJoin.StateName, guildLookupData, GuildCrestUtil.GetGuildCrestOtaPath(), false);
					}
                    return true;
                }
            default:
                break;
        }
		return false;
	}

    private void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen, ScreenLayers.Window);
        }
        else
        {
            RemoveScreen("ScreenMask", ScreenLayers.Window);
        }
    }

    private void OnClickCreateBtn(GameObject obj)
    {
        // Uses the same stack rule as the lookup reply: pop the gate, then push GuildCreate if
        // questexplore is stacked, or else go to GuildCreate with false as the third argument.
        PopState();
        if(IsStateInStack("questexplore"))
            PushState("GuildCreate", guildData);
		else
		{
			GotoState("GuildCreate", guildData, false);
		}
    }

    private void OnClickJoinBtn(GameObject obj)
    {
        Request req = GetRequest("lookupGuild");
        // Asks for the first page with an empty prefix. An empty string also passes
        // GameStateGuildJoin.IsValidGuildString, so the join screen's own search can send the same
        // form.
        req.AddData("prefix",string.Empty);
        req.AddData("page", "0");
        req.AddData("count", LOOKUP_COUNT.ToString());
        req.AddData("searchType", searchType.ToString());
        SendRequest(req);
    }

    private void OnClickCloseBtn(GameObject obj)
    {
        PopState();
    }
}
