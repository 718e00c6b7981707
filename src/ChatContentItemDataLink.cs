/*
 * Fills one chat panel entry from a ChatContentItem: name, time, the message cut to MAX_CHAR_NUM
 * characters, and a leader card portrait bound to the item's cardID in the chat content data
 * store. Tapping the player icon emits Event_ClickViewChatPlayer with the sender's user id.
 */
using UnityEngine;

using FC.UI;
using FC.DS;
using FC;



public class ChatContentItemDataLink : UIDataLink
{
    public const string Event_ClickViewChatPlayer = "ClickViewChatPlayer";
    
    public const int MAX_CHAR_NUM = 140;
    
    private ChatContentItem chatData;

    public override void OnDataChanged(object data)
    {
        chatData = data as ChatContentItem;
        if (chatData == null)
            return;
        
        UINode container = GetComponent<UINode>();
        
        UILabel labelPlayerName = container.GetUINode("PlayerName") as UILabel;
        labelPlayerName.ResetFont();
        labelPlayerName.SetData(chatData.recvContent.userInfo.userName);
        

        UILabel labelTime = container.GetUINode("Time") as UILabel;
        
        System.DateTime dtTime = new System.DateTime( 1970, 1, 1 ); //得到1970年的时间戳
        dtTime = dtTime.AddSeconds(chatData.recvContent.ts);
        labelTime.SetData(dtTime.ToShortTimeString());


        UILabel labelChatContent = container.GetUINode("ChatContent") as UILabel;
        labelChatContent.ResetFont();
        string content = string.Empty ;
        // A message longer than 140 characters shows only its first 140; a shorter one shows
        // whole.
        if (chatData.recvContent.msg.Length > MAX_CHAR_NUM)
        {
            content = chatData.recvContent.msg.Substring(0, MAX_CHAR_NUM);
        }
        else
        {
            content = chatData.recvContent.msg;
        }
        labelChatContent.SetData(content);
        
        
		// Without the store, the portrait and the click handler are not set up; the labels above
		// are already filled.
		DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("DataStoreChatContent");
		if (ds == null)
			return;

        UIReference cardReference = container.GetUINode("LeaderCard") as UIReference;         
        UINode go = cardReference.refObject;
        
        // Points the portrait at this item's slot, so index 3 gives list[3].cardID.
        string dPath = "list["+chatData.index+"].cardID";
        UIDataLinkPortrait.Link(go, "DataStoreChatContent", dPath);

        UINode playerIconClick = container.GetUINode("PlayerIconClick");
        UIEventListener listener = UIEventListener.Get(playerIconClick.gameObject);
        // Assigned rather than added, so binding a reused row again still leaves a single handler.
        listener.onClick = OnViewPlayer;
    }
    
    void OnViewPlayer (GameObject obj)
    {
        // Reads chatData when the click happens, so a row bound again since then reports its
        // newest sender.
        actions.Emit<string>(Event_ClickViewChatPlayer, chatData.recvContent.userInfo.userId);
    }   
}
