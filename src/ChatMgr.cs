using UnityEngine;
using System.Collections.Generic;

using FC.DS;

using PrivetorLab.Util;
using PrivetorLab.Core;


public class ChatContentItem
{
    public RecvContent recvContent;
    public int cardID = -1;
    public int index = -1;
}

public class ChatContentItemQueue
{
    public Queue<RecvContent> queue = new Queue<RecvContent>();


}

/// <summary>
/// The chat messages a chat list shows (the chat panel and the two-line chat bar), kept as the
/// root of a class data store whose "list" the item links read.
/// </summary>
public class ChatContentItemList : DataList<ChatContentItem>
{
}

/// <summary>
/// The chat's one instance: it holds the chat socket the chat dialog opened and the players whose
/// messages the player chose to hide. The ignore list lives here so that a block made before the
/// chat connects (from a player's profile) holds too; each socket handed to chatSocket is given the
/// whole list, and the socket drops what those players send before it reaches a chat channel.
/// </summary>
public class ChatMgr
{
    /// <summary>The action a chat socket reports its chat groups with (data: the group ids).</summary>
    public const string ACTION_AC_GROUPS = CConst.Action.AC_GROUPS;

    private static ChatMgr instance_;

    private ChatSocket chatSocket_;
    private List<string> ignoreUsers_ = new List<string>();

    public static ChatMgr Instance
    {
        get
        {
            // Created on first use and never reset.
            if (instance_ == null)
            {
                instance_ = new ChatMgr();
            }
            return instance_;
        }
    }

    /// <summary>
    /// The socket of the chat. Setting it gives the socket the players ignored so far.
    /// </summary>
    public ChatSocket chatSocket
    {
        get { return chatSocket_; }
        set
        {
            // Setting null or another socket leaves the ignore list here intact.
            chatSocket_ = value;
            if (chatSocket_ != null)
            {
                // The ids are added one by one, so the socket keeps its own list; later changes
                // must go through IgnoreUser and CancelIgnoreUser.
                chatSocket_.AddIgnoreUser(ignoreUsers_);
            }
        }
    }

    public bool IsUserIgnored(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return false;
        }
        // Ids added on the socket directly also count as ignored.
        return ignoreUsers_.Contains(uid) || (chatSocket_ != null && chatSocket_.ContainIgnoreUser(uid));
    }

    /// <summary>Hides what the player sends from now on.</summary>
    public void IgnoreUser(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return;
        }
        // A repeated id is stored once.
        if (!ignoreUsers_.Contains(uid))
        {
            ignoreUsers_.Add(uid);
        }
        if (chatSocket_ != null)
        {
            chatSocket_.AddIgnoreUser(uid);
        }
    }

    /// <summary>Shows what the player sends again.</summary>
    public void CancelIgnoreUser(string uid)
    {
        if (string.IsNullOrEmpty(uid))
        {
            return;
        }
        // Removing an id not in the list does nothing.
        ignoreUsers_.Remove(uid);
        if (chatSocket_ != null)
        {
            chatSocket_.RemoveIgnoreUser(uid);
        }
    }
}
