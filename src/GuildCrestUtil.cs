/*
 * Guild crest display and pricing, driven by the GDSUtil.gdsVO config tables. A crest has three
 * parts (shape, style, emblem) and two colour IDs. UpdateCrestPreview sets each part's sprite name
 * to its ID and tints the style and emblem through GetColorByCrestID. GetCrestCostGems prices a
 * chosen combination and asks IsCrestComPayed whether each premium part is already owned, using
 * part types 1 shape, 2 style and 3 emblem.
 */
using System.Collections.Generic;
using FC;
using FC.UI;
using UnityEngine;

public static class GuildCrestUtil
{
    public static string OTA_CrestPreviewPath = "ArtOTA/Guild/CrestPreview";
    public static string OTA_ShapeItemPath = "ArtOTA/Guild/GuildShapeItem";
    public static string OTA_StyleItemPath = "ArtOTA/Guild/GuildStyleItem";
    public static string OTA_EmblemItemPath = "ArtOTA/Guild/GuildEmblemItem";
    static List<string> OTA_GuildPathList = new List<string>();

    /// <summary>
    /// Refills one shared static list with the four paths on every call and returns that same list
    /// to every caller.
    /// </summary>
    public static List<string> GetGuildCrestOtaPath()
    {
        OTA_GuildPathList.Clear();
        OTA_GuildPathList.Add(OTA_CrestPreviewPath);
        OTA_GuildPathList.Add(OTA_ShapeItemPath);
        OTA_GuildPathList.Add(OTA_StyleItemPath);
        OTA_GuildPathList.Add(OTA_EmblemItemPath);
        return OTA_GuildPathList;
    }

    /// <summary>
    /// Searches the CrestColor table for the first row with this ID and scales its 0-255 channels
    /// to 0-1. For example, R 255, G 128, B 0 becomes roughly (1, 0.502, 0). Alpha is always 1.
    /// </summary>
    public static Color GetColorByCrestID(int id)
    {
        foreach (var c in GDSUtil.gdsVO.CrestColor)
        {
            if (c.CrestColorID == id)
            {
                float r = c.CrestColorR / 255.0f;
                float g = c.CrestColorG / 255.0f;
                float b = c.CrestColorB / 255.0f;
                return new Color(r, g, b, 1.0f);
            }
        }

        // When no row matches, logs an error and falls back to opaque white, so the part shows
        // untinted.
        FC.Debug.LogError("CrestColor does not exist!");
        return new Color(1, 1, 1, 1);
    }

    public static void UpdateCrestPreview(UINode crestPreview, CrestSetting data)
    {
        // A null preview or null settings returns at once and changes nothing.
        if (crestPreview == null || data == null)
        {
            return;
        }

        var cp_shapeUI = crestPreview.GetUINode("cp_shape") as UIReference;
        var cp_styleUI = crestPreview.GetUINode("cp_style") as UIReference;
        var cp_emblemUI = crestPreview.GetUINode("cp_emblem") as UIReference;

        var shapeAtlas = cp_shapeUI.GetUINode("shapeAtlas") as UISpriteAtlas;
        var styleAtlas = cp_styleUI.GetUINode("styleAtlas") as UISpriteAtlas;
        var emblemAtlas = cp_emblemUI.GetUINode("emblemAtlas") as UISpriteAtlas;

        // Sprites are named by the decimal ID, so crestShapeID 7 selects sprite "7" in the shape
        // atlas.
        shapeAtlas.spriteName = data.crestShapeID.ToString();
        styleAtlas.spriteName = data.crestStyleID.ToString();
        emblemAtlas.spriteName = data.crestEmblemID.ToString();

        // Only style and emblem get a tint: style takes the base colour and emblem the primary
        // colour. The shape sprite keeps its current colour.
        styleAtlas.color = GetColorByCrestID(data.crestBaseColorID);
        emblemAtlas.color = GetColorByCrestID(data.crestPrimaryColorID);

    }

    /// <summary>
    /// Adds the first Cost entry's count for each chosen part that is premium and not yet owned;
    /// free, owned or unknown IDs add 0. Example: an unowned premium shape costing 100, an owned
    /// premium style costing 50 and a free emblem total 100.
    /// </summary>
    public static int GetCrestCostGems(Dictionary<int, int[]> allComs, int shapeId, int styleId, int emblemId)
    {
        int gemsCost = 0;
        foreach (var shape in GDSUtil.gdsVO.CrestShape)
        {
            if (shapeId == shape.CrestShapeID)
            {
                if (shape.IsPremium && !IsCrestComPayed(allComs, 1, shapeId))
                {
                    gemsCost += shape.Cost[0].count;
                }
                // Stops at the first row with a matching ID, so later duplicate rows are ignored.
                break;
            }
        }

        foreach (var style in GDSUtil.gdsVO.CrestStyle)
        {
            if (styleId == style.CrestStyleID)
            {
                if (style.IsPremium && !IsCrestComPayed(allComs, 2, styleId))
                {
                    gemsCost += style.Cost[0].count;
                }
                break;
            }
        }

        foreach (var emblem in GDSUtil.gdsVO.CrestEmblem)
        {
            if (emblemId == emblem.CrestEmblemID)
            {
                if (emblem.IsPremium && !IsCrestComPayed(allComs, 3, emblemId))
                {
                    gemsCost += emblem.Cost[0].count;
                }
                break;
            }
        }

        return gemsCost;
    }

    /// <summary>
    /// allComs maps a part type to the IDs already bought. A null map, an absent type or a null
    /// array all count as not owned; otherwise the array is scanned for comId.
    /// </summary>
    public static bool IsCrestComPayed(Dictionary<int, int[]> allComs, int comType, int comId)
    {
        if (allComs == null)
        {
            return false;
        }

        int[] specCom = null;
        allComs.TryGetValue(comType, out specCom);
        if(specCom == null)
        {
            return false;
        }

        foreach(var item in specCom)
        {
            if (item == comId)
            {
                return true;
            }
        }
        return false;
    }
}
