/*
 * Chat connection built on a generic socket, handling login, sending and per-group message
 * channels. A login JSON string set through LoginString is parsed into loginData. Its
 * comma-separated groups become one KChatChanel each, plus a whisper channel keyed "NULL". The
 * string is sent as a login after connecting, or as an info update once logged in. Cached sent
 * messages and received message packs are pushed into their group's channel unless the sender is
 * ignored, and PopMsg hands them out by group.
 */
using System.Collections.Generic;
using System;

using JsonFx.Json;
using System.Text;

using PrivetorLab.Net;
using PrivetorLab.IO;
using PrivetorLab.Util;
using RENNOTO;



public class ChatSocket : KSocket<CBasePack>
{
    private const int Q_SEND = 0;
    private const int Q_RECV = 1;
    
    /// <summary>
    /// Key of the whisper channel; ReGenChDic always adds it, so a whisper channel exists once
    /// groups have been parsed.
    /// </summary>
    public const string WHISPER_GROUP = "NULL";

    //t=20[msg],t=21[msr,l={group}]
    //t=30[msg],t=31[user,l={NULL}]

    //send can queue too, just for resend
    Dictionary<string, KChatChanel> chDic;

    public ChatSocket() : base()
    {
        chDic = new Dictionary<string, KChatChanel>();
        _packMgr = new ChatPackMgr();
        IsLogIn = false;
    }

    public bool IsLogIn
    {
        get;
        protected set;
    }
    
    protected override void SocketConnectted ()
    {
        base.SocketConnectted ();
        KDebug.Log("socket connected...");

        // A pending login string goes out right after connecting.
        AutoUpdateLoginString();
    }
    
    protected override void SocketClosed ()
    {
        base.SocketClosed ();
        // The login string is resent on the next connection, as a login rather than an update.
        _loginStringChanged = true;
        IsLogIn = false;
    }
    
    public override void LoopUpdate()
    {
        base.LoopUpdate();
        // Checked every update, so a LoginString set while connected goes out on the next update.
        AutoUpdateLoginString();
    }

    protected override void ProcessPack(CBasePack pack)
    {
        // Only message packs are kept. Login success sets IsLogIn, and every other type is
        // ignored.
        switch (pack.type)
        {
            case CConst.CType.LOGIN:
                KDebug.Log("Chat Socket Login Success");
                IsLogIn = true;
                break;
            case CConst.CType.LOGIN_F:
                break;

            case CConst.CType.UPDATE_INFO:
            case CConst.CType.UPDATE_INFO_F:
                break;

            //receive msg
            case CConst.CType.MSG_GLOBAL:
            case CConst.CType.MSG_GLOBAL_F:
            case CConst.CType.MSG_WHISPER:
            case CConst.CType.MSG_WHISPER_F:
                // Received messages go to the receive queue of their group's channel.
                CachePack(pack, Q_RECV);
                break;

            case CConst.CType.TICK:
                break;
        }
    }

    protected void ReGenChDic(string keys)
    {
        // Adds the whisper key, so "W_1,A_1" yields the keys W_1, A_1 and NULL; a null keys string
        // yields only NULL.
        keys = keys + ",NULL";
        string[] keyList = keys.Split(new char[]{','});
        
        Dictionary<string, KChatChanel> newChDic = new Dictionary<string, KChatChanel>();
        KChatChanel ch;

        
        foreach (string key in keyList)
        {
            // Skips empty entries, such as those a trailing comma or a null groups string leaves.
            if (string.IsNullOrEmpty(key))
                continue;
            
            // Channels that already exist are kept with their queued packs; groups no longer
            // listed are dropped.
            if (!chDic.TryGetValue(key, out ch))
            {
                // Two queues, indexed by Q_SEND and Q_RECV.
                ch = new KChatChanel(2);
            }
            newChDic[key] = ch;
        }
        chDic = newChDic;
        
        // The handler receives the raw split list, which still contains "NULL" and any empty
        // entries.
        SendActionToHander(CConst.Action.AC_GROUPS,keyList);
    }

    //queueId---0 send/1 recv ( for resend wahtever later )
    protected void CachePack(CBasePack pack, int queueId = Q_SEND)
    {
        // Picks the content by queue: what was sent for Q_SEND, what was parsed for Q_RECV.
        string key = null;
        CBaseContent content = null;
        switch(queueId)
        {
            case Q_SEND:
                content = pack.content;
                break;
            case Q_RECV:
                content = pack.recvContent;
                break;
        }
        
        if (content == null)
            return;

        // Only message types have a channel: group messages use their group, and whispers use the
        // whisper key.
        switch (pack.type)
        {
            case CConst.CType.MSG_GLOBAL:
            case CConst.CType.MSG_GLOBAL_F:
                key = content.group;
                break;
            case CConst.CType.MSG_WHISPER:
            case CConst.CType.MSG_WHISPER_F:
                key = ChatSocket.WHISPER_GROUP;
                break;
        }
        
        if (key == null)
            return;
        
        //ts
        if (queueId == Q_SEND)
        {
            // Gives a sent pack a received form stamped with this user's info and the local time.
            // This needs loginData, so LoginString must be set before sending with cache.
            pack.CacheSend2Recv(loginData.userInfo);
        }

        // Messages from ignored senders stop here, before any channel sees them.
        if (pack.recvContent != null &&
            pack.recvContent.userInfo != null &&
           ContainIgnoreUser(pack.recvContent.userInfo.userId))
        {
            //do not push msg cached
            return;
        }
        
        KChatChanel ch = null;
        // Packs for groups missing from the current list are dropped without notice.
        if (chDic.TryGetValue(key, out ch))
        {
            ch.Push(pack,queueId);
        }
    }

    #region//Log

	/// <summary>
	/// Reads a sent pack back for logging: type, length, then the rest as text.
	/// </summary>
	protected override string DebugLogSend(byte[] data)
	{
		KByteStream bs = new KByteStream(data);
		bs.Endian = CConst.SOCKET_ENDIAN;
		
		StringBuilder sb = new StringBuilder();
		sb.Append(bs.ReadInt());
		sb.Append(" , ");
        
		sb.Append(bs.ReadInt());
		sb.Append(" , ");
        
		sb.Append(bs.ReadString(-1));
        
		return sb.ToString();
	}
    
    protected override string DebugLogRecv(byte[] data, int index, int length)
    {
        KByteStream bs = new KByteStream(data);
        bs.Endian = CConst.SOCKET_ENDIAN;
        
        // Starts at index, where the pack begins in data; the body is length minus the 8-byte
        // header.
        bs.ReadSkip(index);
        
        StringBuilder sb = new StringBuilder();
        sb.Append(bs.ReadInt());
        sb.Append(" , ");
        
        sb.Append(bs.ReadInt());
        sb.Append(" , ");
        
        sb.Append(bs.ReadString(length - 8));
        
        return sb.ToString();
    }
    #endregion
    
    #region//login data

    protected string _loginString;
    protected bool _loginStringChanged;
    public string LoginString
    {
        protected get
        {
            return _loginString;
        }
        set
        {
            // Only a different, non-empty string marks a resend and rebuilds the channels.
            if (_loginString != value && !string.IsNullOrEmpty(value))
            {
                _loginStringChanged = true;
                _loginString = value;
                DecodeLoginStr(value);
            }
        }
    }

    protected LoginData loginData;
    
    protected void DecodeLoginStr(string str)
    {
        // groups decides the channel list; a string without groups yields only the whisper
        // channel.
        loginData = JsonReader.Deserialize<LoginData>(str);
        ReGenChDic(loginData.groups);
        KDebug.Log("DecodeLoginStr:{0}",loginData.groups);
    }

    protected void AutoUpdateLoginString()
    {
        // The flag is cleared before sending, so each change is sent once per connection.
        if (_loginStringChanged && status == KSocketStatus.CONNECTED)
        {
            _loginStringChanged = false;
            KDebug.Log("..... Send Login/Update Info");
            // The first send on a connection is a login; after the server confirms LOGIN, later
            // changes go as updates.
            if (!IsLogIn)
            {
                SendLoginString();
            }
            else
            {
                SendInfoUpdate();
            }
        }
    }

    public void SendGroupMsg(string msg, string groupId, bool cache = true)
    {
        CSendContent content = new CSendContent();
        content.msg = msg;
        content.group = groupId;
        Send(CConst.CType.MSG_GLOBAL, content, cache);
    }

    public void SendMsgToUser(string msg, string targetId, string targetName = null, bool cache = true)
    {
        CSendWhisperContent content = new CSendWhisperContent();
        content.msg = msg;
        content.targetId = targetId;
        content.targetName = targetName;
        Send(CConst.CType.MSG_WHISPER, content, cache);
    }

    /// <summary>
    /// A null groupId means the whisper channel; an unknown group counts 0.
    /// </summary>
    public int GetMsgCount(string groupId = null)
    {
        if (groupId == null)
            groupId = ChatSocket.WHISPER_GROUP;

        KChatChanel ch;
        if (chDic.TryGetValue(groupId, out ch))
        {
            return ch.messageCount;
        }

        return 0;
    }
    
    //pop cached pack of groupId
    public CBasePack PopMsg(string groupId = null)
    {
        // A null groupId means the whisper channel; an unknown group gives null.
        if (groupId == null)
            groupId = ChatSocket.WHISPER_GROUP;

        KChatChanel ch;
        if (chDic.TryGetValue(groupId, out ch))
        {
            return ch.Pop(Q_SEND, true);
        }
        
        return null;
    }

    protected void SendLoginString()
    {
        Send(CConst.CType.LOGIN,LoginString);
    }
    
    protected void SendInfoUpdate()
    {
        Send(CConst.CType.UPDATE_INFO,LoginString);
    }
    
    protected void Send(int type, string content)
    {
        CBasePack pack = new CBasePack(content);
        pack.type = type;
        Send(pack);
    }

    protected void Send(int type, CBaseContent content, bool cache)
    {
        CBasePack pack = new CBasePack(content);
        pack.type = type;
        Send(pack, cache);
    }

    protected void Send(CBasePack pack, bool cache = true)
    {
        // A login is not sent again once logged in.
        if (IsLogIn && pack.type == CConst.CType.LOGIN)
            return;
        
        // When not connected, the handler is told of an EXCEPTION status, and nothing is cached or
        // sent.
        if (!IsConnected)
        {
            SendActionToHander("socket_status_changed", KSocketStatus.EXCEPTION);
            return;
        }
        // Caching comes before the base send, so the local copy is in its channel straight away.
        if (cache)
            CachePack(pack);
        base.Send(pack);
    }

    protected override void SendPeer ()
    {
        base.SendPeer ();
        
        // A TICK pack goes out with each SendPeer call; it is never cached, and ProcessPack
        // ignores TICK packs.
        CBasePack pack = new CBasePack("...---...");
        pack.type = CConst.CType.TICK;
        Send(pack, false);
    }
    #endregion

    #region//IgnoreUser
    
    protected List<string> _ignoreUserList;
    public List<string> IgnoreUserList
    {
        get
        {
            // The list is created on first use, so this property never returns null.
            if (_ignoreUserList == null)
            {
                _ignoreUserList = new List<string>();
            }
            
            return _ignoreUserList;
        }
        
        protected set
        {
            _ignoreUserList = value;
        }
    }

    /// <summary>
    /// Each id is added once; AddIgnoreUser(string) skips duplicates.
    /// </summary>
    public void AddIgnoreUser(List<string> list)
    {
        foreach (string s in list)
        {
            AddIgnoreUser(s);
        }
    }
    
    public void AddIgnoreUser(string uid)
    {
        if (!IgnoreUserList.Contains(uid))
            IgnoreUserList.Add(uid);
    }
    
    public void RemoveIgnoreUser(string uid)
    {
        if (IgnoreUserList.Contains(uid))
            IgnoreUserList.Remove(uid);
    }
    
    public bool ContainIgnoreUser(string uid)
    {
        // A null id never matches.
        if (uid == null)
            return false;
        
        return IgnoreUserList.Contains(uid);
    }
    
    public void RemoveAllIgnore()
    {
        IgnoreUserList.Clear();
    }
    
    #endregion
}
