/*
 * Binds one combo or skill entry from a data store to a UI node. On each data change it takes the
 * entry either as a ComboItemVO or as a JSON object carrying a skillId. It then looks up the
 * SkillVO, shows the skill icon and rarity sprites, and wires the "ComboPanel" button click. Link
 * attaches or reuses the component, sets the store id, path and canClick, and then calls Sync. A
 * click goes through ShowTeamBuff, which either refreshes the matching detail state already on top
 * or pushes a new one.
 */
using FC;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ComboItemDatalink : UIDataLink
{
    /// <summary>
    /// Entry resolved on the latest data change. It is null when the store value is missing or of
    /// another type, which hides the icon and clears the click handler.
    /// </summary>
    private ComboItemVO data;
    /// <summary>
    /// Skill looked up from data.skill. It can be null even when data is set; then the icon is
    /// shown but its sprite is left as it was.
    /// </summary>
    private SkillVO skillVo;
    //head bg
    private UISpriteAtlas skill;
    private UISpriteAtlas skillRarity;
    /// <summary>
    /// Set by Link. When false, a resolved entry leaves the button's existing handler in place, and
    /// OnClickComboItem returns early anyway.
    /// </summary>
    public bool canClick = true;

    public ComboItemDatalink() { }

    public override void OnDataChanged(DataStore ds)
    {
        base.OnDataChanged(ds);
        var node = GetComponent<UINode>();
        if (node == null)
            return;
        // The nodes are fetched again on every data change rather than cached once.
        skill = node.GetUINode("comboIcon") as UISpriteAtlas;
        skillRarity = node.GetUINode("rarity") as UISpriteAtlas;
        var btnUINode = node.GetUINode("ComboPanel");
        // Both are cleared first, so a value of any other type ends as "no data".
        data = null;
        skillVo = null;

        if (ds != null)
        {
            var value = ds.GetValue(dataPath);
            if (value is ComboItemVO)
            {
                try
                {
                    data = value as ComboItemVO;
                }
                catch { }
            }
            else if (value is JObject)
            {
                try
                {
                    JObject jsonobj = value as JObject;
                    // For JSON input only skillId is read. For example, {"skillId": 1203} looks up
                    // skill "1203" and copies its skillId into a new ComboItemVO. Any exception
                    // here is swallowed by the empty catch.
                    int skillId = jsonobj.Value<int>("skillId");
                    SkillVO vo = GDSUtil.getSkill(skillId.ToString());
                    data = new ComboItemVO();
                    data.skill = vo.skillId;
                }
                catch { }
            }


            if (data != null)
            {
                // This second lookup resolves the SkillVO for both input forms.
                skillVo = GDSUtil.getSkill(data.skill);
            }
            
        }

        if (data != null && canClick == true)
        {
            // The entry is stored as the listener parameter, so the click handler reads it back
            // from the clicked object rather than from the field.
            UIEventListener.Get(btnUINode.gameObject).onClick = OnClickComboItem;
            UIEventListener.Get(btnUINode.gameObject).parameter = data;
        }
        else if (data == null)
        {
            // Clearing both on null data stops a reused node from opening the entry it showed
            // before.
            UIEventListener.Get(btnUINode.gameObject).onClick = null;
            UIEventListener.Get(btnUINode.gameObject).parameter = null;
        }

        SetSkillSprite();
    }

    private void OnClickComboItem(GameObject obj)
    {
        //查看battle中 当前被动效果是什么  player模式下 直接 return 
        if (canClick == false)
        {
            return;
        }

        // Reads the entry that was stored on the listener when the data was bound.
        ComboItemVO vo = UIEventListener.Get(obj).parameter as ComboItemVO;
        ShowTeamBuff(vo);
    }
    /// <summary>
    /// Sets the skill sprite.
    /// </summary>
    private void SetSkillSprite()
    {

        // The rarity sprite is only updated inside this branch, so it depends on the icon node and
        // the skill both being found.
        if (skill != null)
        {
            if (data != null)
            {
                skill.gameObject.SetActive(true);
                if (skillVo != null)
                {
                    skill.SetData(skillVo.skillImg);
                    if (string.IsNullOrEmpty(skillVo.rarity))
                    {
                        // An empty rarity is written back into the looked-up SkillVO as "-1"
                        // before it is passed to the rarity sprite.
                        skillVo.rarity = "-1";
                    }
                    skillRarity.SetData(skillVo.rarity);
                }
            }
            else
            {
                skill.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Reuses a component already on the node, so repeated calls rebind it instead of adding more.
    /// Sync runs last, after the new store id, path and canClick are in place.
    /// </summary>
    public static ComboItemDatalink Link(UINode go, string dsID, string path, bool canClick = true)
    {
        var it = go.GetComponent<ComboItemDatalink>();
        if (it == null)
            it = go.gameObject.AddComponent<ComboItemDatalink>();
        it.dataStoreID = dsID;
        it.dataPath = path;
        it.canClick = canClick;
        it.Sync();

        return it;
    }


    /// <summary>
    /// 显示队伍加成 等信息
    /// </summary>
    /// <param name="vo"></param>
    private void ShowTeamBuff(ComboItemVO vo)
    {
        if (vo == null)
            return;

        // Skills whose skillType is "Teambuff" go to TeamBonus and all others go to ComboInfo. If
        // the matching state is already on top, it is reset with the new entry instead of being
        // pushed a second time.
        SkillVO skillVo = GDSUtil.getSkill(vo.skill);
        if (skillVo != null && skillVo.skillType != null && skillVo.skillType.Equals("Teambuff"))
        {
            if (Facade.Instance.stateManager.GetTopStateName().Equals("TeamBonus"))
            {
                GameStateTeamBonus teamComboView = Facade.Instance.stateManager.GetState(Facade.Instance.stateManager.GetTopGameStateID()) as GameStateTeamBonus;
                teamComboView.ResetData(vo);
            }
            else
            {
                Facade.Instance.stateManager.PushState("TeamBonus", vo);
            }
        }
        else
        {
            if (Facade.Instance.stateManager.GetTopStateName().Equals("ComboInfo"))
            {
                GameStateComboInfo comboView = Facade.Instance.stateManager.GetState(Facade.Instance.stateManager.GetTopGameStateID()) as GameStateComboInfo;
                comboView.ResetData(vo);
            }
            else
            {
                // isScreenClick is set to false when opened from CardProfile and true otherwise,
                // always before the push.
                if (Facade.Instance.stateManager.GetTopStateName().Equals("CardProfile"))
                {
                    GameStateComboInfo.isScreenClick = false;
                }
                else
                {
                    GameStateComboInfo.isScreenClick = true;
                }
                Facade.Instance.stateManager.PushState("ComboInfo", vo);
            }
        }
    }
}
