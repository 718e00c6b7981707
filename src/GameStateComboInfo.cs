using FC.State;
using FC.UI;
using UnityEngine;

/// <summary>
/// Details of a combo skill (a skill of a ComboItemVO that is not a team buff): its icon, name,
/// description and the cards that make the combo. ComboItemDatalink pushes it with the combo, or
/// refreshes it with ResetData when it is already on top. The twin of GameStateTeamBonus.
/// </summary>
public class GameStateComboInfo : GameState
{
    public const string StateName = "ComboInfo";

    public const string DataStore_ComboInfo = "DataStore_ComboInfo";

    /// <summary>
    /// Set by ComboItemDatalink before the push: true lets a tap anywhere on the screen close it;
    /// false (when opened over CardProfile) closes it only with its close button.
    /// </summary>
    public static bool isScreenClick = true;

    private ComboItemVO comboVO;

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious
    {
        get { return false; }
    }

    public override void Initialize()
    {
    }

    private void RegisterDataStore()
    {
        CreateDataStoreClass<ComboItemVO>(DataStore_ComboInfo);
        GameState.GetDataStore(DataStore_ComboInfo).SetValue(string.Empty, comboVO);
    }

    private void UnRegisterDataStore()
    {
        DeleteDataStore(DataStore_ComboInfo);
    }

    protected override void OnEnter(object data)
    {
        comboVO = data as ComboItemVO;
        if (comboVO == null)
        {
            PopState();
            return;
        }
        RegisterDataStore();

        UIScreen screen = CreateScreen(StateName);
        UIEventListener.Get(screen.GetUINode("close").gameObject).onClick = Close;
        // The root takes the taps that land outside the panel only when isScreenClick is set.
        screen.click = isScreenClick;
        if (isScreenClick)
        {
            UIEventListener.Get(screen.gameObject).onClick = Close;
        }

        UIGeneralNodeLink.Link(screen.GetUINode("ComboIcon"), DataStore_ComboInfo, "skill", SkillImage);
        UIGeneralNodeLink.Link(screen.GetUINode("ComboName"), DataStore_ComboInfo, "skill", SkillName);
        UIGeneralNodeLink.Link(screen.GetUINode("ComboDesc"), DataStore_ComboInfo, "skill", SkillDesc);
        UICustomListLink.Link<UIDataLinkPortrait>(screen.GetUINode("ComboCards"), DataStore_ComboInfo, "deckItems");

        UIScreen mask = CreateScreen("ScreenMask");
        PushScreen(mask, 18);
        PushScreen(screen, 18);
    }

    protected override void OnLeave()
    {
        UnRegisterDataStore();
        comboVO = null;
    }

    /// <summary>
    /// Shows another combo in the open screen (a combo icon was tapped while it is on top).
    /// </summary>
    public void ResetData(ComboItemVO data)
    {
        comboVO = data;
        GameState.GetDataStore(DataStore_ComboInfo).SetValue(string.Empty, comboVO);
    }

    private object SkillImage()
    {
        SkillVO skill = comboVO != null ? GDSUtil.getSkill(comboVO.skill) : null;
        return skill != null ? skill.skillImg.ToString() : string.Empty;
    }

    private object SkillName()
    {
        return comboVO != null ? StringUtil.GetString("skill.name." + comboVO.skill) : string.Empty;
    }

    private object SkillDesc()
    {
        return comboVO != null ? StringUtil.GetString("skill.desc." + comboVO.skill) : string.Empty;
    }

    private void Close(GameObject obj)
    {
        PopState();
    }
}
