/*
 * Fills one row of the chat bar from a ChatContentItem: sender name, send time and message text.
 * It then fits the row to the shared itemWidth. The time label moves by the difference between the
 * row's current width and itemWidth, and the text label and the row are resized by the same
 * amount.
 */
using UnityEngine;
using PrivetorLab.Util;


using FC.UI;
using FC.DS;
using FC;

using System;


public class ChatBarItemDataLink : UIDataLink
{
    private ChatContentItem chatData;

    public static float itemWidth = 700;
    protected float width;

    void Awake()
    {
        width = GetComponent<UINode>().size.x;
    }

    /// <summary>
    /// Raises the data changed event.
    /// only sync data store path value on ui or changed event
    /// </summary>
    /// <param name="data">Data.</param>
    public override void OnDataChanged(object data)
    {
        chatData = data as ChatContentItem;
        if (chatData == null)
            return;
        
        UINode container = GetComponent<UINode>();

        UILabel labelPlayerName = container.GetUINode("PlayerName") as UILabel;
        labelPlayerName.SetData(chatData.recvContent.userInfo.userName + ":");

        UILabel labelTime = container.GetUINode("Time") as UILabel;        
        // ts counts seconds from the Unix epoch; the DateTime has unspecified kind, so no
        // time-zone conversion is applied.
        DateTime dtTime = new DateTime(1970, 1, 1);
        dtTime = dtTime.AddSeconds(chatData.recvContent.ts);
        labelTime.SetData(dtTime.ToShortTimeString());

        UILabel labelChatContent = container.GetUINode("Content") as UILabel;
        labelChatContent.ResetFont();
        labelChatContent.SetData(chatData.recvContent.msg);

        // A 760-wide row with itemWidth 700 gives diff 60, so the time label moves 60 left, and
        // the text label and the row each lose 60, which leaves the row 700 wide.
        float diff = container.size.x - itemWidth;
        
        KDebug.LogError("CharBarItemDataLink Dx:" + diff);
        Vector2 pos = labelTime.position;
        pos.x -= diff;        
        labelTime.position = pos;
        
        pos = labelChatContent.size;
        pos.x -= diff;
        labelChatContent.size = pos;
        
        pos = container.size;
        pos.x -= diff;
        container.size = pos;
    }
}
