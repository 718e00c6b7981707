/*
 * Holds four data-link components, each of which renders one crest option (color, shape, emblem or
 * style) into its UI node and reports a tap as an action. On each data change, a link fills its
 * node and registers its own click handler. The shape, emblem and style links show a "Gold"
 * background only for premium options that are not yet paid, and "Normal" otherwise. They show the
 * "SelectedTex" marker only when their option's id matches the selected id read from a named data
 * store. The color link instead tints a sprite from 0–255 RGB values and reports both the id and
 * the color.
 */
using UnityEngine;
using System;
using FC;
using FC.Net;
using FC.State;
using FC.UI;
using FC.DS;

public class CrestColorDataLink : FC.UI.UIDataLink
{
    public const string Event_SelectCrestColor = "SelectCrestColor";
    GDS_CrestColor colorData;
    /// <summary>
    /// Only r, g and b are overwritten below, so alpha keeps white's value of 1.
    /// </summary>
    Color curColor = Color.white;

    override public void OnDataChanged(System.Object data)
    {
        colorData = data as GDS_CrestColor;
        if (colorData == null)
        {
            // A handler set by earlier data stays registered, but it emits nothing because
            // colorData is now null.
            return;
        }

        UINode curNode = GetComponent<UINode>();
        UISpriteSliced color = curNode.GetUINode("color") as UISpriteSliced;
        // The float cast avoids integer division. For example, a channel value of 128 gives about
        // 0.502, and 255 gives 1.
        curColor.r = ((float)colorData.CrestColorR / 255);
        curColor.g = ((float)colorData.CrestColorG / 255);
        curColor.b = ((float)colorData.CrestColorB / 255);
        color.color = curColor;

        UIEventListener.Get(curNode.gameObject).onClick = OnClickSelf;
    }

    void OnClickSelf(GameObject obj)
    {
        if (colorData == null)
        {
            return;
        }

        // Sends the option id together with the color computed in OnDataChanged.
        actions.Emit<int, Color>(Event_SelectCrestColor, colorData.CrestColorID, curColor);
    }
}

public class CrestShapeDataLink : FC.UI.UIDataLink
{
    /// <summary>
    /// Invoke the action with this key when user touches this shape.
    /// </summary>
    public const string Event_SelectCrestShape = "SelectCrestShape";

    CrestShapeItem shapeData;

    UINode selectedTex;

    override public void OnDataChanged(System.Object data)
    {
        shapeData = data as CrestShapeItem;

        // It only logs a warning and does not return, so the code below still runs with this data.
        if (shapeData == null || shapeData.shapeInfo == null)
        {
            FC.Debug.LogWarning("shit! the guildShapeData is null..from CrestShapeDataLink!!");
        }

        UINode curNode = GetComponent<UINode>();

        UIEventListener.Get(curNode.gameObject).onClick = OnClickSelf;

        selectedTex = curNode.GetUINode("SelectedTex");
        // The marker is hidden first; UpdateUI then shows it if this shape is the selected one.
        selectedTex.gameObject.SetActive(false);

        UIReference itemNode = curNode.GetUINode("shapeItem") as UIReference;
        UISpriteAtlas shapeAtlas = itemNode.refObject.GetUINode("shapeAtlas") as UISpriteAtlas;
        string spriteName = shapeData.shapeInfo.CrestShapeID.ToString();
        shapeAtlas.spriteName = spriteName;
        
        UISpriteAtlas bgTex = curNode.GetUINode("bgTexAtlas") as UISpriteAtlas;
        // Premium and unpaid gives "Gold"; premium and paid, or not premium, gives "Normal".
        if (bgTex != null) {
            if (shapeData.shapeInfo.IsPremium)
            {
                if (shapeData.bHasPayed)
                {
                    bgTex.spriteName = "Normal";
                }
                else
                {
                    bgTex.spriteName = "Gold";
                }
            }
            else
            {
                bgTex.spriteName = "Normal";
            }
        }
        
        // The selected id is read only when data changes, so the marker shows the store's value at
        // that moment.
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("DSNameCrestShapes");
        int selId = ds.GetValue<int>("selShapeId");
        UpdateUI(selId);
    }      

    void OnClickSelf(GameObject obj)
    {
        if (shapeData == null || shapeData.shapeInfo == null)
        {
            return;
        }
        actions.Emit<int>(Event_SelectCrestShape, shapeData.shapeInfo.CrestShapeID);
    }

    /// <summary>
    /// Shows the marker only when the id equals this shape's id, and hides it otherwise; it does
    /// nothing if the data or the marker is missing.
    /// </summary>
    void UpdateUI(int id)
    {
        if (shapeData != null && selectedTex != null && shapeData.shapeInfo != null)
        {
            selectedTex.gameObject.SetActive((id == shapeData.shapeInfo.CrestShapeID));
        }
    }
}

public class CrestEmblemDataLink : FC.UI.UIDataLink
{
    public const string Event_SelectCrestEmblem = "SelectCrestEmblem";

    CrestEmblemItem emblemData;

    UINode selectedTex;

    override public void OnDataChanged(System.Object data)
    {
        emblemData = data as CrestEmblemItem;

        // It only logs a warning and does not return, so the code below still runs with this data.
        if (emblemData == null || emblemData.emblemInfo == null)
        {
            FC.Debug.LogWarning("shit! the guildEmblemData is null..from CrestEmblemDataLink!!");
        }

        UINode curNode = GetComponent<UINode>();

        UIEventListener.Get(curNode.gameObject).onClick = OnClickSelf;

        selectedTex = curNode.GetUINode("SelectedTex");
        selectedTex.gameObject.SetActive(false);

        UIReference itemNode = curNode.GetUINode("emblemItem") as UIReference;
        UISpriteAtlas emblemAtlas = itemNode.refObject.GetUINode("emblemAtlas") as UISpriteAtlas;
        string spriteName = emblemData.emblemInfo.CrestEmblemID.ToString();
        emblemAtlas.spriteName = spriteName;

        UISpriteAtlas bgTex = curNode.GetUINode("bgTexAtlas") as UISpriteAtlas;
        if (bgTex != null)
        {
            // The same background rule as the shape link: only a premium option that has not been
            // paid shows "Gold".
            if (emblemData.emblemInfo.IsPremium)
            {
                if (emblemData.bHasPayed)
                {
                    bgTex.spriteName = "Normal";
                }
                else
                {
                    bgTex.spriteName = "Gold";
                }
            }
            else
            {
                bgTex.spriteName = "Normal";
            }
        }

        // The selected id comes from the "DSNameCrestEmblems" store at the time data changes.
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("DSNameCrestEmblems");
        int selId = ds.GetValue<int>("selEmblemId");
        UpdateUI(selId);
    }

    void OnClickSelf(GameObject obj)
    {
        if (emblemData == null || emblemData.emblemInfo == null)
        {
            return;
        }

        actions.Emit<int>(Event_SelectCrestEmblem, emblemData.emblemInfo.CrestEmblemID);
    }

    void UpdateUI(int id)
    {
        if (emblemData != null && selectedTex != null && emblemData.emblemInfo != null)
        {
            selectedTex.gameObject.SetActive((id == emblemData.emblemInfo.CrestEmblemID));
        }
    }
}

public class CrestStyleDataLink : FC.UI.UIDataLink
{
    public const string Event_SelectCrestStyle = "SelectCrestStyle";
    public const string NeedPayBgName = "Gold";
    public const string NormalBgName = "Normal";
    CrestStyleItem styleData;

    UINode selectedTex;

    override public void OnDataChanged(System.Object data)
    {
        styleData = data as CrestStyleItem;

        if (styleData == null || styleData.styleInfo == null)
        {
            FC.Debug.LogWarning("shit! the guildStyleData is null..from CrestStyleDataLink!!");
        }

        UINode curNode = GetComponent<UINode>();

        UIEventListener.Get(curNode.gameObject).onClick = OnClickSelf;

        // Unlike the shape and emblem links, the marker is not hidden here first; UpdateUI sets it
        // either way when the data is complete.
        selectedTex = curNode.GetUINode("SelectedTex");
        UIReference itemNode = curNode.GetUINode("styleItem") as UIReference;
        UISpriteAtlas styleAtlas = itemNode.refObject.GetUINode("styleAtlas") as UISpriteAtlas;
        string spriteName = styleData.styleInfo.CrestStyleID.ToString();
        styleAtlas.spriteName = spriteName;

        UISpriteAtlas bgTex = curNode.GetUINode("bgTexAtlas") as UISpriteAtlas;
        if (bgTex != null)
        {
            if (styleData.styleInfo.IsPremium)
            {
                if (styleData.bHasPayed)
                {
                    bgTex.spriteName = NormalBgName;
                }
                else
                {
                    bgTex.spriteName = NeedPayBgName;
                }
            }
            else
            {
                bgTex.spriteName = NormalBgName;
            }
        }
        
        // The selected id comes from the "DSNameCrestStyles" store at the time data changes.
        DataStore ds = FC.Facade.Instance.dataStoreManager.GetDataStore("DSNameCrestStyles");
        int selId = ds.GetValue<int>("selStyleId");
        UpdateUI(selId);
    }

    void OnClickSelf(GameObject obj)
    {
        if (styleData == null || styleData.styleInfo == null)
        {
            return;
        }

        actions.Emit<int>(Event_SelectCrestStyle, styleData.styleInfo.CrestStyleID);
    }

    void UpdateUI(int id)
    {
        if (styleData != null && selectedTex != null && styleData.styleInfo != null)
        {
            selectedTex.gameObject.SetActive((id == styleData.styleInfo.CrestStyleID));
        }
    }
}
