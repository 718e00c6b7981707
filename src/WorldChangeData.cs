/*
 * Holds the realm list data for the world-change dialog, along with static text helpers for its
 * rows. Language display names are loaded once from the config/Language JSON and then matched by
 * id. The last-login time and world names come from localization keys.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FC;
using FC.DS;
using FC.UI;
using UnityEngine;

#region PublicData
public class WorldChangeData
{
    public WorldInfo worldInfo = null;    
}

public class WorldInfo
{
    public RealmInfo[] RealmsInfo;
}

public class RealmInfo
{
    public int WorldID;
    public string Language;
    public EWorldStatus WorldStatus;
    public string PlayerName;
    public int SecondsSinceLastLogin;
    public int CurWorldID;

    /// <summary>
    /// The numeric values follow declaration order, 0 for EWS_Disable up to 3 for EWS_Suspend, so
    /// numeric data maps by position.
    /// </summary>
    public enum EWorldStatus
    {
        EWS_Disable,
        EWS_Maintenance,
        EWS_Smooth,
        EWS_Suspend,
    }

    /// <summary>
    /// Static cache filled on the first GetLanguageName call and kept afterwards.
    /// </summary>
    private static langData[] LanguagesName = null;

    private static void initLanguagesName()
    {
        if (null == LanguagesName)
        {
            var config = Assets.Load<TextAsset>("config/Language");
            if (config == null)
            {
                FC.Debug.LogError("The language config is not existed! Check it!");
            }
            var languages = JSON.ParseObject<AppLangDatas>(config.text);
            LanguagesName = languages.lang;
        }
    }

    /// <summary>
    /// Linear scan in which the first matching id wins; "XXX" is returned when none matches.
    /// </summary>
    public static string GetLanguageName(string lang)
    {
        string strDefault = "XXX";

        if(null == LanguagesName)
        {
            initLanguagesName();
        }

        foreach (var v in LanguagesName)
        {
            if (v.id == lang)
            {
                return v.desp;
            }
        }

        return strDefault;
    }

    /// <summary>
    /// Thresholds are strict. For example, 90000 s is over 86400, so day = 1; 7200 s gives 2 hours;
    /// exactly 3600 s gives lastLogin_0; anything over 777600 s (9 days) gives lastLogin_ago3.
    /// </summary>
    public static string GetDurationFromLastLogin(int seconds)
    {
        if (seconds > 9 * 24 * 3600)
        {
            return StringUtil.GetString("guild.members.lastLogin_ago3");
        }
        else if (seconds > 24 * 3600)
        {
            int day = seconds / 86400;
            return StringUtil.GetString("guild.members.lastLogin_ago", day);
        }
        else if (seconds > 3600)
        {
            int dur = seconds / 3600;
            return StringUtil.GetString("guild.members.lastLogin_ago2", dur);
        }
        else
        {
            return StringUtil.GetString("guild.members.lastLogin_0");
        }
    }

    public static string GetWorldName(int id)
    {
        // Builds the key from the id, for example 5 gives "world.name.5".
        return StringUtil.GetString("world.name." + id);
    }
}

public class AppLangDatas
{
    public langData[] lang;
}

public class langData
{
    public string id;
    public string desp;
}
#endregion PublicData
