/*
 * Payload types of the chat protocol, written as JSON for a pack's body. CBase and most subclasses
 * serialize all their public fields through JsonFx. CSendContent instead serializes only its
 * key-value dictionary: msg and group are copied into it when it is written, and a whisper's
 * target fields set through Add travel as flat keys. RecvContent, CUserInfo and the login classes
 * are the shapes that incoming JSON is read into.
 */
using UnityEngine;
using System.Collections.Generic;

using JsonFx.Json;

public class CBase
{
    public CBase()
    {
        
    }
    
    /// <summary>
    /// Writes every public field of the runtime object; subclasses override this to pick another
    /// shape.
    /// </summary>
    public virtual string ToJsonString()
    {
        return JsonWriter.Serialize(this);
    } 
}

/// <summary>
/// Cs content.
/// </summary>
public class CBaseContent : CBase
{
    public string msg;
    public string group;
    public long ts;
    
    public CBaseContent() 
    {
       
    }
}

public class CSendContent : CBaseContent
{
    protected Dictionary<string, string> dic = new Dictionary<string, string>() ;
    
    public CSendContent()
    {
    }

    /// <summary>
    /// A null value removes the key, and a null for a key that is absent does nothing, so unset
    /// optional fields never reach the JSON.
    /// </summary>
    public void Add(string key, string value)
    {
        if (value == null && dic.ContainsKey(key))
        {
            dic.Remove(key);
        }
        else if (value != null)
        {
            dic[key] = value;
        }
    }
    
    public override string ToJsonString()
    {
        // msg is always written, even when it is null; group only when it is set, so a pack
        // without a group carries no group key.
        dic["msg"] = msg;
        if (group != null)
        {
            dic["group"] = group;
        }
        return JsonFx.Json.JsonWriter.Serialize(dic);
    }
}

public class CSendWhisperContent : CSendContent
{
    public CSendWhisperContent()
    {
    }
    
    /// <summary>
    /// Write-only, and the value lives only in the dictionary, so it shows up in ToJsonString
    /// output and not as a field.
    /// </summary>
    public string targetId
    {
        set
        {
            Add("targetId", value);
        }
    }
    
    public string targetName
    {
        set
        {
            Add("targetName", value);
        }
    }
}

/// <summary>
/// Rec content.
/// </summary>
public class RecvContent : CBaseContent
{
    public CUserInfo userInfo;
    
    public RecvContent()
    {
    }
}

public class CUserInfo
{
    public string userId;
    public string userName;
    public string avatar;
    
    public CUserInfo()
    {
    }
}

public class CUpdateUserData : CBase
{
    /// <summary>
    /// Comma-separated group ids; ChatSocket splits them on commas and adds its whisper key.
    /// </summary>
    public string groups;//="W_1,G_1234,G_12345
    public CUserInfo userInfo;
    
    public CUpdateUserData()
    {
    }
}

public class LoginData : CUpdateUserData
{
    public string token;
    
    public LoginData()
    {
    }
}
