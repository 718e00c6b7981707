using System.Collections.Generic;
using FC;
using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// A card's profile over the screen it was opened from: the card, its name, rarity, stars, level,
/// HP, ATK, evolve level, skill and the combos it takes part in. Entered with a CardProfileData,
/// pushed by the card lists, the rewards and the party screens, or put in place of the summon
/// reveal by ShowCardProfile_Goto. Its screen is "cardProfile", the one the card profile tutorial
/// (FTE stage 6) points into.
/// </summary>
public class GameStateCardProfile : GameState
{
    public const string StateName = "CardProfile";

    public const string ScreenName = "cardProfile";

    public const string DataStore_CardProfile = "DataStore_CardProfile";

    public const string DataStore_CardProfileCombos = "DataStore_CardProfileCombos";

    /// <summary>
    /// Called once after the profile has been closed with its close button, then cleared; also
    /// cleared when the profile is left any other way. The summon reveal sets it after
    /// ShowCardProfile_Goto to give the summon rewards when the card has been seen.
    /// </summary>
    public static FC.Action closeCallback;

    /// <summary>Set by ShowCardProfile(object, bool): start the card profile tutorial once shown.</summary>
    private static bool beginGuide;

    /// <summary>
    /// Set by ShowCardProfile_Goto: the profile is the summon's result, so closing it ends the
    /// tutorial's summon result step (FTE event "summonresult").
    /// </summary>
    private static bool summonResult;

    private UINode cardNode;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    /// <summary>
    /// Pushes the profile of the card over the current screen.
    /// </summary>
    public static void ShowCardProfile(CardProfileData data)
    {
        GameState.PushState(StateName, data);
    }

    /// <summary>
    /// Pushes the profile of a card given as a DeckItemVO (a figure's data); with beginGuide the
    /// card profile tutorial starts once the profile shows.
    /// </summary>
    public static void ShowCardProfile(object data, bool beginGuide)
    {
        DeckItemVO item = data as DeckItemVO;
        if (item == null)
        {
            return;
        }
        CardProfileData profile = new CardProfileData();
        profile.item = item;
        GameStateCardProfile.beginGuide = beginGuide;
        GameState.PushState(StateName, profile);
    }

    /// <summary>
    /// Puts the profile in place of the top state (the summon reveal of a single card).
    /// </summary>
    public static void ShowCardProfile_Goto(CardProfileData data)
    {
        summonResult = true;
        GameState.GotoState(StateName, data, false);
    }

    public override void Initialize()
    {
    }

    private void RegisterDataStore()
    {
        CreateDataStoreClass<DeckItemVO>(DataStore_CardProfile);
        CreateDataStoreClass<List<ComboItemVO>>(DataStore_CardProfileCombos);
    }

    private void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_CardProfile);
        DeleteDataStore(DataStore_CardProfileCombos);
    }

    /// <summary>
    /// Data without a card leaves at once.
    /// </summary>
    protected override void OnEnter(object data)
    {
        CardProfileData profile = data as CardProfileData;
        if (profile == null || profile.item == null)
        {
            beginGuide = false;
            PopState();
            return;
        }
        DeckItemVO card = profile.item;
        List<ComboItemVO> combos = GDSUtil.GetComboListByCardID(card.baseId);

        RegisterDataStore();
        GameState.GetDataStore(DataStore_CardProfile).SetValue(string.Empty, card);
        GameState.GetDataStore(DataStore_CardProfileCombos).SetValue(string.Empty, combos ?? new List<ComboItemVO>());

        UIScreen screen = CreateScreen(ScreenName);
        UIEventListener.Get(screen.GetUINode("ID_Close").gameObject).onClick = OnClose;

        cardNode = screen.GetUINode("ID_Card");
        UIDataLinkFigure.Link(cardNode, DataStore_CardProfile, string.Empty, 0, 1.3f, 1.3f);

        screen.GetUINode("ID_Name").SetData(StringUtil.GetString("card.name." + card.id));
        screen.GetUINode("ID_Rarity").SetData(StringUtil.GetString("card.rarity." + card.star));
        screen.GetUINode("Stars").SetData(card.star);
        screen.GetUINode("ID_Level").SetData(card.level + "/" + card.maxLevel);
        UIGeneralNodeLink.Link(screen.GetUINode("ID_HP"), DataStore_CardProfile, "HP");
        UIGeneralNodeLink.Link(screen.GetUINode("ID_ATK"), DataStore_CardProfile, "ATK");
        screen.GetUINode("evolveLevel").SetData(card.evolveLevel + "/" + card.maxEvolveLevel);
        screen.GetUINode("ID_SkillName").SetData(StringUtil.GetString("skill.name." + card.skillId));
        screen.GetUINode("ID_SkillDesc").SetData(StringUtil.GetString("skill.desc." + card.skillId));

        // Each combo icon opens its ComboInfo over this profile.
        UICustomListLink.Link<ComboItemDatalink>(screen.GetUINode("ComboList"), DataStore_CardProfileCombos, string.Empty);

        UIScreen mask = CreateScreen("ScreenMask");
        PushScreen(mask, 18);
        PushScreen(screen, 18);

        if (profile.isAnimationEnable)
        {
            UITweenScale tween = cardNode.GetComponent<UITweenScale>();
            if (tween != null)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
            }
        }
    }

    /// <summary>
    /// The card profile tutorial points into this screen, so it starts only once it is shown.
    /// </summary>
    protected override void OnShow()
    {
        if (beginGuide)
        {
            beginGuide = false;
            SendEvent(GameStateFTE.FTE_Event, "BeginCardProfile");
        }
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        cardNode = null;
        closeCallback = null;
        summonResult = false;
    }

    /// <summary>
    /// Pops first, so what the callback opens comes over the screen below; the summon's result
    /// then tells the tutorial it has been seen.
    /// </summary>
    private void OnClose(GameObject obj)
    {
        SoundHelper.PlaySFX("UI/Button/Tap", 1);
        FC.Action callback = closeCallback;
        closeCallback = null;
        bool wasSummonResult = summonResult;
        PopState();
        if (callback != null)
        {
            callback();
        }
        if (wasSummonResult)
        {
            SendEvent(GameStateFTE.FTE_Event, "summonresult");
        }
    }
}
