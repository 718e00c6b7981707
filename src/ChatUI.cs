/*
 * Test harness for ChatSocket driven by on-screen buttons. At start it builds a LoginData from the
 * UID and UName fields with fixed groups, gives its JSON to a new socket, and polls groups W_1 and
 * A_1 every quarter second. A label shows the latest popped messages. The buttons connect, send a
 * group message, whisper to TUID and close; socket actions arrive at handleAction.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


using FC.UI;
using FC;


using PrivetorLab.Util;
using PrivetorLab.Core;
using PrivetorLab.Net;
using RENNOTO;


public class ChatUI : BaseTest, IActionHandler
{

    public string UID = string.Empty;
    public string UName = string.Empty;
    
    public string TUID = string.Empty;

    /// <summary>The chat server the harness connects to; a scene setting points it elsewhere.</summary>
    public string host = "10.80.130.43";
    public int port = 8090;

    private int msgCount = 0;
    
    private ChatSocket socket;
    
    protected override void InitBtnDic()
    {
        // Maps each button label to the method it runs.
        btnDic = new Dictionary<string, Func_Ptr>()
        {
            {"Connect", T_Connect},
            {"T_Send1", T_SendGroup},
            {"T_Send2", T_SendWhisper},
            {"T_Close", T_Close },
        };
    }
    
    protected override void InitPostStart ()
    {
        base.InitPostStart ();
        LoginData data = new LoginData();
        
        data.userInfo = new CUserInfo();
        data.token = "...token...";
        // These ids must match the groups polled in LoopReadMsg and the group T_SendGroup sends
        // to.
        data.groups = "W_1,A_1";
        data.userInfo.avatar = "..avatar..";
        data.userInfo.userId = UID;
        data.userInfo.userName = UName;
        
        socket = new ChatSocket();
        // Setting LoginString parses it and builds the channels at once, before any connection.
        socket.LoginString = JsonFx.Json.JsonWriter.Serialize(data);

        socket.host = host;
        socket.port = port;
        
        socket.DEBUG = true;
        // Socket actions such as status changes arrive at handleAction.
        socket.handler = this;

        dRect.x = RealRect.x;
        dRect.width = RealRect.width;
        dRect.height = 60;
        // Places the message label right below the test area, full width and 60 high.
        dRect.y = RealRect.y + RealRect.height;
        
        // First poll after half a second, then every quarter second.
        InvokeRepeating("LoopReadMsg",0.5f,0.25f);
    }
    
    protected string dMsg = string.Empty;
    protected Rect dRect = new Rect();
    protected void OnPostGUI()
    {
        if (dMsg != null)
        {
            GUI.Label(dRect,dMsg);
        }
    }
    
    
    //Connect
    private void T_Connect()
    {
        socket.Connect();
    }


    private void T_SendGroup()
    {
        string msg = "Group Message:" + DateTime.Now.ToLongTimeString();
        
        socket.SendGroupMsg(msg, "W_1");
    }

    private void T_SendWhisper()
    {
        string msg = "Whisper Message:" + DateTime.Now.ToLongTimeString();
        socket.SendMsgToUser(msg ,TUID);
    }

    private void T_Close()
    {
        socket.Close();
    }

    private void LoopReadMsg()
    {
        //get message from world chat, alliance chat

        CBasePack pack = socket.PopMsg("W_1");
        if (pack != null)
        {
            // The W_1 pop replaces the shown text, and the A_1 pop is appended to whatever is
            // shown.
            dMsg = pack.recvContent.ToJsonString();
        }
        
        pack = socket.PopMsg("A_1");
        if (pack != null)
        {
            dMsg = dMsg +"\n"+ pack.recvContent.ToJsonString();
        }
    }

    
    #region IActionHandler implementation

    public void handleAction(string type, object data, object sender)
    {
        KDebug.Log(" handle Action type:{0}  data:{1}", type, data );
        switch(type)
        {
            case "socket_auth":
                // data must be a boxed int; it is unboxed to int before the cast to the enum.
                HandleStatus( (KSocketStatus)(int) data );
                break;
        }
    }

    protected void HandleStatus(KSocketStatus status)
    {
        switch(status)
        {
            case KSocketStatus.CONNECTED:
                break;
            case KSocketStatus.EXCEPTION:
                break;
        }
    }
    #endregion
}
