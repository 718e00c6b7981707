/*
 * Edits a guild crest made of a shape, a style, an emblem, a base colour and a primary colour.
 * Entry requires a GuildVO with guildInfo. It seeds curSetting from the saved crest and fills
 * lastSetting from it as the baseline. It loads the preview and list prefabs one after another,
 * then fills the lists from game data and links them to scroll grids through data stores.
 * Selections update curSetting, the preview and the gem price. Save or Close either pops the state
 * or checks gems and sends "editCrest"; a "getGuild" event routes to "chrome" or "GuildMain".
 * OnLeave clears the lists, screens, data stores and menu.
 */
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 创建公会/修改会徽
/// </summary>
class GameStateGuildEditCrest : GameState
{
    public const string StateName = "GuildEditCrest";
    public const string DS_Name_CrestShapes = "DSNameCrestShapes";
    public const string DS_Name_CrestStyles = "DSNameCrestStyles";
    public const string DS_Name_CrestEmblems = "DSNameCrestEmblems";
    private const string DS_Name_Base_CrestColors = "DSNameBaseCrestColors";
    private const string DS_Name_Primary_CrestColor = "DSNamePrimaryCrestColors";
    /// <summary>
    /// Tracks which colour panel is open. The click handlers keep at most one open, and NULL, the
    /// default, means none.
    /// </summary>
    private ColorEditStatus curColorEditStatus;

    private GuildVO guildData = null;

    private CrestShapeList shapeList = null;
    private CrestStyleList styleList = null;
    private CrestEmblemList emblemList = null;
    private CrestColorList bColorList = null;
    private CrestColorList pColorList = null;
    /// <summary>
    /// curSetting changes with each selection. lastSetting holds the values the crest had on entry
    /// and is the baseline for the price and the unchanged check.
    /// </summary>
    private CrestSetting curSetting = null;
    private CrestSetting lastSetting = null;

    private UIScrollGrid ui_shapeList = null;
    private UIScrollGrid ui_styleList = null;
    private UIScrollGrid ui_emblemList = null;
    private UIScrollGrid ui_baseColorList = null;
    private UIScrollGrid ui_primaryColorList = null;
    private UINode baseColorPanel = null;
    private UINode primaryColorPanel = null;
    private UINode baseColEditIcon = null;
    private UINode primaryColEditIcon = null;
    private UISpriteAtlas crestPreviewShape = null;
    private UISpriteAtlas crestPreviewStyle = null;
    private UISpriteAtlas crestPreviewEmblem = null;
    private UIReference crestPreview = null;
    /// <summary>
    /// Starts at "0" in GetUIElement and is then rewritten by updatePrice.
    /// </summary>
    private UILabel gemsPrice;

    private UIScreen backMaskScreen;

    public override string id { get { return StateName; } }

    public override void Initialize()
    {
    }

    private enum ColorEditStatus
    {
        NULL,
        BASE,
        PRIMARY,
    }

    /// <summary>
    /// GuildCreate sets this to true before opening the editor. This class only reads it: while
    /// true, Save and Close both go to doActiveEditCrest.
    /// </summary>
    public static bool bFirstTimeEditCrest = true;

    public override void Dispose()
    {
        base.Dispose();
    }

    protected override IEnumerator OnEnterAsync(object data)
    {
        this.guildData = data as GuildVO;
        // guildInfo is required too, because the starting crest values and the owned components
        // are read from it.
        if (this.guildData == null || this.guildData.guildInfo == null)
        {
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildEditCrest!");
            // Nothing below can run without guildData, so the state is popped and entry stops here.
            PopState();
            yield break;
        }

        // The stores must exist before SetUIContent writes lists into them and links the grids;
        // OnLeave deletes them.
        RegisterDataStores();

        shapeList = new CrestShapeList();
        styleList = new CrestStyleList();
        emblemList = new CrestEmblemList();
        bColorList = new CrestColorList();
        pColorList = new CrestColorList();
        curSetting = new CrestSetting();
        curSetting.crestShapeID = guildData.guildInfo.crestShapeId;
        curSetting.crestStyleID = guildData.guildInfo.crestStyleId;
        curSetting.crestEmblemID = guildData.guildInfo.crestEmblem;
        curSetting.crestBaseColorID = guildData.guildInfo.crestBaseColor;
        curSetting.crestPrimaryColorID = guildData.guildInfo.crestPrimaryColor;
        lastSetting = new CrestSetting();
        // lastSetting takes its values from curSetting here, so both start out equal and the price
        // shows 0.
        lastSetting.Clone(curSetting);

        UIScreen root = CreateScreen(StateName);
        // This must run before the prefab loads, because it assigns crestPreview and the grid
        // fields passed to SetOTAPrefabAsync.
        GetUIElement(root);

        // Each yield waits for one prefab in turn. The preview must be loaded before refObject is
        // read in the lookups below.
        yield return FC.Coroutines.Run(UIHelper.SetOTAPrefabAsync(crestPreview, GuildCrestUtil.OTA_CrestPreviewPath));
        yield return FC.Coroutines.Run(UIHelper.SetOTAPrefabAsync(ui_shapeList, GuildCrestUtil.OTA_ShapeItemPath));
        yield return FC.Coroutines.Run(UIHelper.SetOTAPrefabAsync(ui_styleList, GuildCrestUtil.OTA_StyleItemPath));
        yield return FC.Coroutines.Run(UIHelper.SetOTAPrefabAsync(ui_emblemList, GuildCrestUtil.OTA_EmblemItemPath));

        // The preview prefab nests three references, each holding one atlas sprite for a crest
        // layer.
        UIReference crestShape = crestPreview.refObject.GetUINode("cp_shape") as UIReference;
        UIReference crestStyle = crestPreview.refObject.GetUINode("cp_style") as UIReference;
        UIReference crestEmblem = crestPreview.refObject.GetUINode("cp_emblem") as UIReference;
        crestPreviewShape = crestShape.GetUINode("shapeAtlas") as UISpriteAtlas;
        crestPreviewStyle = crestStyle.GetUINode("styleAtlas") as UISpriteAtlas;
        crestPreviewEmblem = crestEmblem.GetUINode("emblemAtlas") as UISpriteAtlas;

        UINode saveBtnNode = root.GetUINode("SaveBtn");
        UIEventListener listener = UIEventListener.Get(saveBtnNode.gameObject);
        listener.onClick = OnClickSaveBtn;

        UINode closeBtnNode = root.GetUINode("CloseBtn");
        listener = UIEventListener.Get(closeBtnNode.gameObject);
        listener.onClick = OnClickCloseBtn;

        UINode baseColorEditNode = root.GetUINode("BaseColorEdit");
        UIEventListener.Get(baseColorEditNode.gameObject).onClick = onClickBaseColorEdit;

        UINode primaryColorEditNode = root.GetUINode("PrimaryColorEdit");
        UIEventListener.Get(primaryColorEditNode.gameObject).onClick = onClickPrimaryColorEdit;
        
        UINode randomBtn= root.GetUINode("RandomBtn");
        UIEventListener.Get(randomBtn.gameObject).onClick = onClickRandomBtn;

        // SetUIContent runs after the atlases are found, because it writes sprite names and
        // colours into them.
        SetUIContent();
        this.setMenu();

        fixHardCodeStr(root, "title_editCrest", "guild.editCrest.title");
        fixHardCodeStr(root, "shapeLabel", "guild.editCrest.shape");
        fixHardCodeStr(root, "patternlabel", "guild.editCrest.pattern");
        fixHardCodeStr(root, "emblemLabel", "guild.editCrest.emblem");
        fixHardCodeStr(root, "randomLabel", "guild.editCrest.random");
        fixHardCodeStr(root, "staticLabel_save", "guild.editCrest.buyAndSave");

        PushScreen(root, 18);
    }

    /// <summary>
    /// Writes the localized text for string_id into the label named ui_id; ui_id must name a
    /// UILabel.
    /// </summary>
    void fixHardCodeStr(UIScreen root, string ui_id, string string_id)
    {
        string str = StringUtil.GetString(string_id);
        UILabel label = root.GetUINode(ui_id) as UILabel;
        label.SetData(str);
    }

    protected override void OnLeave()
    {
        // Clears lists, created screens and data stores, then disables the menu that setMenu
        // activated.
        ClearAllList();
        ClearScreensCreated();
        UnRegisterDataStores();
        DisableState("menu");
    }

    /// <summary>
    /// Returns false in every case, even after acting on "getGuild".
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "getGuild":
                {
                    if (!this.isShow)
                    {
                        return false;
                    }

                    GuildVO guildData = FC.JSON.ParseObject<GuildVO>(data.ToString());
                    if (guildData != null)
                    {
                        // A status of 0 sends the player to "chrome". Any other status pops this
                        // state and, unless quest explore is on the stack, opens GuildMain with
                        // the parsed data.
                        if (guildData.status == 0)
                        {
                            GotoState("chrome");
                        }
                        else
                        {
                            this.PopState();
                            if (!IsStateInStack("questexplore"))
                                GotoState("GuildMain", guildData);
                        }
                    }

                    return false;
                }
            default:
                {
                    return false;
                }
        }
    }

    /// <summary>
    /// The menu is disabled first and then activated again with the buy-gems option, so it always
    /// carries this menu data.
    /// </summary>
    private void setMenu()
    {
        DisableState("menu");

        GameStateMenu.MenuData menuData = new GameStateMenu.MenuData();
        menuData.bShowBuyGems = true;
        ActiveState("menu", menuData, true);
    }

    void ShowMask(bool show)
    {
        if (show)
        {
            this.backMaskScreen = this.CreateScreen("ScreenMask");
            this.PushScreen(this.backMaskScreen);
        }
        else
            this.RemoveScreen("ScreenMask");
    }

    /// <summary>
    /// The shape, style and emblem stores use the nested structure classes (a list plus a selected
    /// id). The colour stores are CrestColorList objects, which is why their list path is just
    /// "list".
    /// </summary>
    void RegisterDataStores()
    {
        CreateDataStoreClass<DS_CrestShapes_Structure>(DS_Name_CrestShapes);
        CreateDataStoreClass<DS_CrestStyles_Structure>(DS_Name_CrestStyles);
        CreateDataStoreClass<DS_CrestEmblems_Structure>(DS_Name_CrestEmblems);
        CreateDataStoreClass<CrestColorList>(DS_Name_Base_CrestColors);
        CreateDataStoreClass<CrestColorList>(DS_Name_Primary_CrestColor);
    }

    void UnRegisterDataStores()
    {
        DeleteDataStore(DS_Name_CrestShapes);
        DeleteDataStore(DS_Name_CrestStyles);
        DeleteDataStore(DS_Name_CrestEmblems);
        DeleteDataStore(DS_Name_Base_CrestColors);
        DeleteDataStore(DS_Name_Primary_CrestColor);
    }

    /// <summary>
    /// On a first edit, closing still submits the crest; otherwise it only pops the state.
    /// </summary>
    void OnClickCloseBtn(GameObject obj)
    {
        if (bFirstTimeEditCrest)
        {
            doActiveEditCrest();
        }
        else
        {
            PopState();
        }
    }

    void OnClickSaveBtn(GameObject obj)
    {
        if (curSetting == null || lastSetting == null)
        {
            return;
        }
        
        // The first-time path skips the unchanged check, so the crest is always submitted.
        if (bFirstTimeEditCrest)
        {
            doActiveEditCrest();
        }
        else
        {
            //完全相同的话直接关闭界面不走后台
            if (curSetting.IsEqualExceptColor(lastSetting)
                && curSetting.crestBaseColorID == lastSetting.crestBaseColorID
                && curSetting.crestPrimaryColorID == lastSetting.crestPrimaryColorID)
            {
                PopState();
            }
            else
            {
                doActiveEditCrest();
            }
        }
    }

    /// <summary>
    /// The gem cost comes from the guild's owned components and the current shape, style and
    /// emblem; colours are not passed. If gems are short, an OK dialog is shown and nothing is
    /// sent. Otherwise all five ids are sent as strings.
    /// </summary>
    void doActiveEditCrest()
    {
        if (curSetting == null || lastSetting == null)
        {
            return;
        }

        // Unlike updatePrice, this computes the cost without first comparing against lastSetting.
        int gemsCost = GuildCrestUtil.GetCrestCostGems(this.guildData.guildInfo.crestComponets, curSetting.crestShapeID, curSetting.crestStyleID, curSetting.crestEmblemID);
        int curHasGems = PlayerInfoUtil.gems;
        if (curHasGems < gemsCost)
        {
            string title = StringUtil.GetString("guild.editCrest.editTip");
            ConfirmDialogeData data = new ConfirmDialogeData(title,
                    string.Empty, ConfirmDialogeData.ButtonFlag.OK, null);
            PushState("confirmDialoge", data);
            return;
        }

        var req = GetRequest("editCrest");
        if (req != null)
        {
            req.AddData("crestShapeId", curSetting.crestShapeID.ToString());
            req.AddData("crestStyleId", curSetting.crestStyleID.ToString());
            req.AddData("crestBaseColor", curSetting.crestBaseColorID.ToString());
            req.AddData("crestPrimaryColor", curSetting.crestPrimaryColorID.ToString());
            req.AddData("crestEmblem", curSetting.crestEmblemID.ToString());
            SendRequest(req);
        }
    }

    /// <summary>
    /// Called at the start of SetUIContent so entries are not added twice, and again on leave.
    /// </summary>
    void ClearAllList()
    {
        shapeList.list.Clear();
        styleList.list.Clear();
        emblemList.list.Clear();
        bColorList.list.Clear();
        pColorList.list.Clear();
    }

    /// <summary>
    /// Caches the nodes that the later loading and selection code uses; with a null root nothing is
    /// assigned.
    /// </summary>
    void GetUIElement(UIScreen root)
    {
        if (root != null)
        {
            ui_shapeList = root.GetUINode("ShapeList") as UIScrollGrid;
            ui_styleList = root.GetUINode("StyleList") as UIScrollGrid;
            ui_emblemList = root.GetUINode("EmblemList") as UIScrollGrid;
            ui_baseColorList = root.GetUINode("baseColorList") as UIScrollGrid;
            ui_primaryColorList = root.GetUINode("primaryColorList") as UIScrollGrid;
            baseColorPanel = root.GetUINode("ColorSelectPanel_b");
            primaryColorPanel = root.GetUINode("ColorSelectPanel_p");
            baseColEditIcon = root.GetUINode("baseColorIcon");
            primaryColEditIcon = root.GetUINode("primaryColorIcon");
            crestPreview = root.GetUINode("CrestPreview") as UIReference;
            this.gemsPrice = root.GetUINode("GemNum") as UILabel;
            this.gemsPrice.SetData("0");
        }
    }

    /// <summary>
    /// Builds one item per game data entry for shapes, styles and emblems. It marks bHasPayed when
    /// the entry is premium and GuildCrestUtil reports it paid. It then stores the list at the path
    /// its link reads, links the grid and subscribes the selection action.
    /// </summary>
    void SetUIContent()
    {
        ClearAllList();
        foreach (var s in GDSUtil.gdsVO.CrestShape)
        {
            CrestShapeItem data = new CrestShapeItem();
            data.shapeInfo = s;
            // The component category passed to IsCrestComPayed is 1 here, 2 for styles and 3 for
            // emblems.
            if (s.IsPremium && GuildCrestUtil.IsCrestComPayed( this.guildData.guildInfo.crestComponets, 1, s.CrestShapeID))
            {
                data.bHasPayed = true;
            }
            shapeList.list.Add(data);
        }

        DataStore ds = GetDataStore(DS_Name_CrestShapes);
        // The path "shapeList.list" matches the shapeList.list field of DS_CrestShapes_Structure,
        // the class this store was created from.
        ds.SetValue("shapeList.list", shapeList.list);
        UICustomListLink cdl = UICustomListLink.Link<CrestShapeDataLink>(ui_shapeList, DS_Name_CrestShapes, "shapeList.list");
        cdl.actions.On<int>("SelectCrestShape", OnSelectShape);

        foreach (var s in GDSUtil.gdsVO.CrestStyle)
        {
            CrestStyleItem data = new CrestStyleItem();
            data.styleInfo = s;
            if (s.IsPremium && GuildCrestUtil.IsCrestComPayed(this.guildData.guildInfo.crestComponets, 2, s.CrestStyleID))
            {
                data.bHasPayed = true;
            }
            styleList.list.Add(data);
        }
        ds = GetDataStore(DS_Name_CrestStyles);
        ds.SetValue("styleList.list", styleList.list);
        cdl = UICustomListLink.Link<CrestStyleDataLink>(ui_styleList, DS_Name_CrestStyles, "styleList.list");
        cdl.actions.On<int>("SelectCrestStyle", OnSelectStyle);

        foreach (var s in GDSUtil.gdsVO.CrestEmblem)
        {
            CrestEmblemItem data = new CrestEmblemItem();
            data.emblemInfo = s;
            if (s.IsPremium && GuildCrestUtil.IsCrestComPayed(this.guildData.guildInfo.crestComponets, 3, s.CrestEmblemID))
            {
                data.bHasPayed = true;
            }
            emblemList.list.Add(data);
        }
        ds = GetDataStore(DS_Name_CrestEmblems);
        ds.SetValue("emblemList.list", emblemList.list);
        cdl = UICustomListLink.Link<CrestEmblemDataLink>(ui_emblemList, DS_Name_CrestEmblems, "emblemList.list");
        cdl.actions.On<int>("SelectCrestEmblem", OnSelectEmblem);

        // Colour type 0 goes to the base list and type 1 to the primary list; entries of any other
        // type are dropped.
        foreach (var s in GDSUtil.gdsVO.CrestColor)
        {
            if (s.CrestColorType == 0)
            {
                bColorList.list.Add(s);
            }
            else if (s.CrestColorType == 1)
            {
                pColorList.list.Add(s);
            }
        }
        ds = GetDataStore(DS_Name_Base_CrestColors);
        ds.SetValue("list", bColorList.list);
        ds = GetDataStore(DS_Name_Primary_CrestColor);
        ds.SetValue("list", pColorList.list);
        // Both colour grids raise the same action name, but each link subscribes its own handler.
        cdl = UICustomListLink.Link<CrestColorDataLink>(ui_baseColorList, DS_Name_Base_CrestColors, "list");
        cdl.actions.On<int, Color>("SelectCrestColor", OnSelectBaseColor);
        cdl = UICustomListLink.Link<CrestColorDataLink>(ui_primaryColorList, DS_Name_Primary_CrestColor, "list");
        cdl.actions.On<int, Color>("SelectCrestColor", OnSelectPrimaryColor);

        // Sprite names are the ids as text, so shape id 3 shows sprite "3".
        crestPreviewShape.spriteName = curSetting.crestShapeID.ToString();
        crestPreviewStyle.spriteName = curSetting.crestStyleID.ToString();
        crestPreviewEmblem.spriteName = curSetting.crestEmblemID.ToString();
        // The base colour tints the style layer and the primary colour tints the emblem layer; the
        // two edit icons copy those colours.
        crestPreviewStyle.color = GuildCrestUtil.GetColorByCrestID(curSetting.crestBaseColorID);
        crestPreviewEmblem.color = GuildCrestUtil.GetColorByCrestID(curSetting.crestPrimaryColorID);
        baseColEditIcon.color = crestPreviewStyle.color;
        primaryColEditIcon.color = crestPreviewEmblem.color;
    }

    /// <summary>
    /// Shows 0 while shape, style and emblem still match lastSetting by IsEqualExceptColor. The
    /// colour handlers never call this method.
    /// </summary>
    private void updatePrice()
    {
        if (this.lastSetting != null
            && this.curSetting != null
            && this.gemsPrice != null)
        {
            int gemsCost = 0;
            if (!this.lastSetting.IsEqualExceptColor(this.curSetting))
            {
                gemsCost = GuildCrestUtil.GetCrestCostGems(this.guildData.guildInfo.crestComponets, this.curSetting.crestShapeID, this.curSetting.crestStyleID, this.curSetting.crestEmblemID);
            }
            this.gemsPrice.SetData(gemsCost);
        }
        
    }

    /// <summary>
    /// Updates the setting, the preview sprite and the store's selShapeId, then recomputes the
    /// price; the style and emblem handlers below follow the same steps.
    /// </summary>
    public void OnSelectShape(int id)
    {
        if (curSetting == null || crestPreviewShape == null)
        {
            return;
        }
        curSetting.crestShapeID = id;
        crestPreviewShape.spriteName = id.ToString();

        DataStore ds = GetDataStore(DS_Name_CrestShapes);
        ds.SetValue("selShapeId", id);
        this.updatePrice();
    }

    public void OnSelectStyle(int id)
    {
        if (curSetting == null || crestPreviewStyle == null)
        {
            return;
        }

        curSetting.crestStyleID = id;
        crestPreviewStyle.spriteName = id.ToString();

        DataStore ds = GetDataStore(DS_Name_CrestStyles);
        ds.SetValue("selStyleId", id);
        this.updatePrice();
    }

    public void OnSelectEmblem(int id)
    {
        if (curSetting == null || crestPreviewEmblem == null)
        {
            return;
        }
        curSetting.crestEmblemID = id;
        crestPreviewEmblem.spriteName = id.ToString();

        DataStore ds = GetDataStore(DS_Name_CrestEmblems);
        ds.SetValue("selEmblemId", id);
        this.updatePrice();
    }

    /// <summary>
    /// Unlike the shape, style and emblem handlers, the colour handlers write no data store value
    /// and leave the price alone.
    /// </summary>
    public void OnSelectBaseColor(int id, Color color)
    {
        if (curSetting == null)
        {
            return;
        }

        curSetting.crestBaseColorID = id;
        crestPreviewStyle.color = color;
        baseColEditIcon.color = color;
    }

    public void OnSelectPrimaryColor(int id, Color color)
    {
        if (curSetting == null)
        {
            return;
        }

        curSetting.crestPrimaryColorID = id;
        crestPreviewEmblem.color = color;
        primaryColEditIcon.color = color;
    }

    /// <summary>
    /// Works as a toggle: it opens the base panel from NULL, closes it from BASE, and swaps from
    /// the primary panel when PRIMARY is open. The primary handler mirrors this.
    /// </summary>
    void onClickBaseColorEdit(GameObject obj)
    {
        if (curColorEditStatus == ColorEditStatus.NULL)
        {
            baseColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.BASE;
        }
        else if (curColorEditStatus == ColorEditStatus.BASE)
        {
            baseColorPanel.gameObject.SetActive(false);
            curColorEditStatus = ColorEditStatus.NULL;
        }
        else if (curColorEditStatus == ColorEditStatus.PRIMARY)
        {
            primaryColorPanel.gameObject.SetActive(false);
            baseColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.BASE;
        }
    }

    void onClickPrimaryColorEdit(GameObject obj)
    {
        if (curColorEditStatus == ColorEditStatus.NULL)
        {
            primaryColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.PRIMARY;
        }
        else if (curColorEditStatus == ColorEditStatus.PRIMARY)
        {
            primaryColorPanel.gameObject.SetActive(false);
            curColorEditStatus = ColorEditStatus.NULL;
        }
        else if (curColorEditStatus == ColorEditStatus.BASE)
        {
            baseColorPanel.gameObject.SetActive(false);
            primaryColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.PRIMARY;
        }
    }

    void onClickRandomBtn(GameObject obj)
    {
        // Each pick is a random entry of its list (Range with ints excludes the maximum), and the
        // entry's own id is selected.
        int maxNum = shapeList.list.Count;
        // Each list must be non-empty, because Range(0, 0) returns 0 and indexing an empty list
        // throws.
        int idx = shapeList.list[UnityEngine.Random.Range(0, maxNum)].shapeInfo.CrestShapeID;
        OnSelectShape(idx);

        maxNum = styleList.list.Count;
        idx = styleList.list[UnityEngine.Random.Range(0, maxNum)].styleInfo.CrestStyleID;
        OnSelectStyle(idx);

        maxNum = emblemList.list.Count;
        idx = emblemList.list[UnityEngine.Random.Range(0, maxNum)].emblemInfo.CrestEmblemID;
        OnSelectEmblem(idx);

        maxNum = bColorList.list.Count;
        idx = bColorList.list[UnityEngine.Random.Range(0, maxNum)].CrestColorID;
        // Colour list entries carry only an id here, so the displayed colour is looked up from it.
        Color color = GuildCrestUtil.GetColorByCrestID(idx);
        OnSelectBaseColor(idx, color);

        maxNum = pColorList.list.Count;
        idx = pColorList.list[UnityEngine.Random.Range(0, maxNum)].CrestColorID;
        color = GuildCrestUtil.GetColorByCrestID(idx);
        OnSelectPrimaryColor(idx, color);
    }

    /// <summary>
    /// Field names match the store paths used in SetValue; a selected id of -1 means nothing has
    /// been written to it yet.
    /// </summary>
    public class DS_CrestShapes_Structure
    {
        public CrestShapeList shapeList = new CrestShapeList();
        public int selShapeId = -1;
    }

    public class DS_CrestStyles_Structure
    {
        public CrestStyleList styleList = new CrestStyleList();
        public int selStyleId = -1;
    }

    public class DS_CrestEmblems_Structure
    {
        public CrestEmblemList emblemList = new CrestEmblemList();
        public int selEmblemId = -1;
    }
}
