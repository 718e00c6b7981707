/*
 * Shows server system messages in a paged login panel and remembers which ones the player has
 * read. The message list, read-id list and receive time are static, so all instances share them.
 * UpdateSysMsg replaces the list, pushes it into the store and drops read ids that no longer
 * exist. Read ids persist in PlayerPrefs under a per-uid key. Init must run before UpdateSysMsg
 * because it creates the store; Link calls it. Each instance opens on the first unread message,
 * marks every message it shows as read, and counts down that message's remaining time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Xml.Schema;
using System.Linq;
using System.Text;
using FC;
using FC.UI;
using FC.DS;
using Time = UnityEngine.Time;


public class LoginMessageDataLink : UIDataLink
{
    public const string DataStoreSysMsg = "DataStoreSysMsg";
    private static DataStoreClass<SystemMsgListVO> m_msgsDataStore;
    
	private static bool m_Init = false;
	private static SystemMsgListVO m_sysMsgList = new SystemMsgListVO();	
	private static List<int> m_lstRead = new List<int>();
	private static float m_fRecvTime = 0;
	private static float m_fSendTime = -900000;
	
	/// <summary>
	/// Remembers whether a panel was last opened, so RefreshInfo reopens it on the first message
	/// even when all are read.
	/// </summary>
	private static bool m_OpenState = false;
	private UINode			m_Root;
	private UILabel		m_PageLabel;
	private UINode			m_NewMarkNode;
	private UINode			m_btnGroup;
	private UILabel		m_TitleLabel;
	private UILabel		m_ContentLabel;
	private UITimer		m_CountDownTimer;
	
	/// <summary>
	/// Index of the message on screen; Next and Prev clamp it to the list bounds.
	/// </summary>
	private int				m_nIndex;
	
	/// <summary>
	/// Returns the position of the first non-null message whose id is not in the read list; index
	/// stays 0 when the result is false.
	/// </summary>
	public static bool hasNewMessage(out int index)
	{
		index = 0;	
		if(null == m_sysMsgList || null == m_sysMsgList.msg || m_sysMsgList.msg.Count <= 0)
			return false;
		for(int i=0; i<m_sysMsgList.msg.Count; i++)
		{
			SystemMessageVO msg = m_sysMsgList.msg[i];
			if(null == msg)
				continue;
			if(false == m_lstRead.Exists (x=>x == msg.id))
			{
				index = i;
				return true;
			}
		}
		return false;	
	}
	
	public static bool hasMessage
	{
		get
		{
			if(null == m_sysMsgList || null == m_sysMsgList.msg || m_sysMsgList.msg.Count <= 0)
				return false;
			return true;
		}
	}
    
    /// <summary>
    /// One key per player uid, e.g. uid 42 uses "42_SysMsgPref".
    /// </summary>
    public static string PerfName
    {
        get
        {
            return PlayerInfoUtil.uid.ToString() + "_SysMsgPref";
        }
    }
    
     	
	public static float SendTime{
		get{ return m_fSendTime; }
		set{ m_fSendTime = value; }
    }
    
	/// <summary>
	/// The receive time is the base for every countdown, since leftTime counts from it. Stored ids
	/// are loaded before pruning.
	/// </summary>
	public static void UpdateSysMsg(JToken data)
	{
		m_fRecvTime = Time.realtimeSinceStartup;
		m_sysMsgList = JSON.ParseObject<SystemMsgListVO>(data.ToString());
        m_msgsDataStore.SetValue(string.Empty, m_sysMsgList);
		ReadPref();
		if(null != m_sysMsgList && null != m_sysMsgList.msg && m_sysMsgList.msg.Count > 0)
		{
			// Walks back to front so RemoveAt does not shift entries still to be checked.
			int nIndex = m_lstRead.Count - 1;
			for(int i=nIndex; i>=0; --i)
			{
				if(false == m_sysMsgList.msg.Exists(x=>x.id == m_lstRead[i]))
					m_lstRead.RemoveAt(i);
			}
		}
		else
			m_lstRead.Clear();
		WritePref();
	}
	
	/// <summary>
	/// Guarded by m_Init, so store creation and registration happen once.
	/// </summary>
	public static void Init()
	{
		if(m_Init)
			return;
        m_msgsDataStore = new DataStoreClass<SystemMsgListVO>(LoginMessageDataLink.DataStoreSysMsg, null);
        Facade.Instance.dataStoreManager.Register(m_msgsDataStore);
        m_msgsDataStore.SetValue(string.Empty, m_sysMsgList);
		ReadPref();
		m_Init = true;
	}
	
	/// <summary>
	/// Replaces the read list with the stored ids, skipping parts that do not parse. "1,5," yields
	/// 1 and 5, dropping the empty last part. With nothing stored, the current list is kept.
	/// </summary>
	public static void ReadPref()
	{
		string strMap = PlayerPrefs.GetString(PerfName);
		if (!string.IsNullOrEmpty(strMap))
		{
			string[] Params = strMap.Split(new char[] { ',' });
			if (Params != null)
			{
                m_lstRead.Clear();
				for (int i=0; i<Params.Length; i++)
				{
					int nRead = 0;
					if(int.TryParse(Params[i], out nRead))
						m_lstRead.Add(nRead);
				}
			}
		}
	}
	
	public static float RecvTime { get{ return m_fRecvTime; }}
	
	public static bool IsRead(int id)
	{
		return m_lstRead.Exists (x=>x == id);
	}
	
	public static void AddRead(int id)
	{
		if(m_lstRead.Exists (x=>x == id))
			return;
		m_lstRead.Add(id);
		WritePref();
	}
	
	public static void ClearPref()
	{
		PlayerPrefs.DeleteKey(PerfName);
	}
	
	/// <summary>
	/// Writes each id followed by a comma, so [1, 5] becomes "1,5,". An empty list writes nothing,
	/// leaving any earlier value in place.
	/// </summary>
	public static void WritePref()
	{
		if(null == m_lstRead || m_lstRead.Count <= 0)
			return;
		string	strMap = string.Empty;
		for (int j = 0; j < m_lstRead.Count; j++)
		{
			strMap += m_lstRead[j];
			strMap += ","; 
		}  	
		PlayerPrefs.SetString(PerfName, strMap);		  		          		
	}

    /// <summary>
    /// Binds to the msg array of the shared store; InitData then wires buttons and immediately
    /// decides visibility.
    /// </summary>
    public static LoginMessageDataLink Link(UINode go)
    {
        Init();

        LoginMessageDataLink uiDataLink = go.GetComponent<LoginMessageDataLink>();
        if (uiDataLink == null)
        {
            uiDataLink = go.gameObject.AddComponent<LoginMessageDataLink>();
        }
        uiDataLink.dataStoreID = LoginMessageDataLink.DataStoreSysMsg;
        uiDataLink.dataPath = "msg";

        uiDataLink.InitData(go);
        return uiDataLink;
    }
	
	private void InitData(UINode go)
	{
        m_nIndex = 0;
        m_Root			= go;
        m_NewMarkNode	= m_Root.GetUINode("loginMsg_NewMark");
        m_PageLabel		= m_Root.GetUINode("loginMsg_PageLabel") as UILabel;
        m_TitleLabel	= m_Root.GetUINode ("loginMsg_TitleLabel") as UILabel;
        m_ContentLabel	= m_Root.GetUINode ("loginMsg_ContentLabel") as UILabel;
        m_CountDownTimer			= m_Root.GetUINode ("loginMsg_CountDownLabel") as UITimer;
        UINode	goOk = m_Root.GetUINode ("loginMsg_OKBtn");
        UIEventListener listen = UIEventListener.Get(goOk.gameObject);
        listen.onClick = OnClickOK;
        // The OK button's parent is the button group that SetCurrInfo hides for messages without a
        // target.
        m_btnGroup = goOk.parent;
        
        goOk = m_Root.GetUINode ("loginMsg_CloseBtn");
        listen = UIEventListener.Get(goOk.gameObject);
        listen.onClick = OnClickClose;        
        
        goOk = m_Root.GetUINode ("loginMsg_NextBtn");
        listen = UIEventListener.Get(goOk.gameObject);
        listen.onClick = OnClickNext;
        
        goOk = m_Root.GetUINode ("loginMsg_PrevBtn");
        listen = UIEventListener.Get(goOk.gameObject);
        listen.onClick = OnClickPrev;

        UIScrollBar scrollBar	= m_Root.GetUINode("iv_scrollbarmsg") as UIScrollBar;
        scrollBar.targetNode	= m_Root.GetUINode ("contentnode");

		RefreshInfo();
    }
    
	public override void OnDataChanged(DataStore ds)
	{		
	}
	
	/// <summary>
	/// Opens on the first unread message if there is one. Otherwise it reopens on message 0 only if
	/// the panel was last left open, and hides it in all other cases.
	/// </summary>
	public void RefreshInfo()
	{
		int nIndex;
		if(hasNewMessage(out nIndex))
		{
			// Visiable is read back because its setter refuses while GameStateFTE.IsInFte; showing
			// resets to message 0, so the unread index is applied after.
			Visiable = true;
			if(Visiable)
			{
				m_nIndex = nIndex;
				SetCurrInfo(m_nIndex);
			}
		}
		else if(m_OpenState && hasMessage)
		{
			Visiable = true;
			m_nIndex = 0;
			SetCurrInfo(m_nIndex);			
		}	
		else
			Visiable = false;	
	}
	
	/// <summary>
	/// Hours appear only when at least one remains: 3725 gives "01:02:05", 125 gives "02:05".
	/// </summary>
	public static string ComputeTimeString(int t)
    {
        int H = t / 3600;
       	int M = t % 3600 / 60;
        int S = t % 60;
        
        if (H > 0)
            return string.Format("{0:00}:{1:00}:{2:00}", H, M, S);
		else if(M > 0)
			return string.Format("{0:00}:{1:00}", M, S);		
		else
            return string.Format("{0:00}:{1:00}", M, S);
    }
	
	/// <summary>
	/// Each frame, remaining seconds are leftTime minus whole seconds since receipt, floored at 0:
	/// leftTime 600 received 30.7 s ago shows "09:30".
	/// </summary>
	void Update() {
		if(null == m_sysMsgList || null == m_sysMsgList.msg || m_sysMsgList.msg.Count == 0)
			return;
		if(m_nIndex < 0 || m_nIndex >= m_sysMsgList.msg.Count)
			return;
        SystemMessageVO info = m_sysMsgList.msg[m_nIndex];				
		int nTime = info.leftTime - (int)(Time.realtimeSinceStartup - RecvTime);
		if(nTime < 0)
			nTime = 0;
		m_CountDownTimer.text = ComputeTimeString(nTime);
	}
	
	private void SetCurrInfo(int nIndex)
	{
		if(null == m_sysMsgList || null == m_sysMsgList.msg)
			return;
		if(nIndex < 0 || nIndex >= m_sysMsgList.msg.Count)
			return;
        SystemMessageVO info = m_sysMsgList.msg[nIndex];				
		if(null == info)
			return;
		m_PageLabel.SetData((nIndex + 1).ToString() + "/" + m_sysMsgList.msg.Count.ToString());
		m_TitleLabel.SetData(info.title);
		m_ContentLabel.SetData(info.body);
				
		// A negative remaining time hides the countdown; exactly zero still shows "00:00".
		int nTime = info.leftTime - (int)(Time.realtimeSinceStartup - RecvTime);
		VisiableNewMark = false; 
		if(nTime < 0)
		{
			VisiableTime = false;	
		}
		else
		{
			VisiableTime = true;
			m_CountDownTimer.text = ComputeTimeString(nTime);
		}
		
		if(null != m_btnGroup)
		{
			if(string.IsNullOrEmpty(info.targetType))
				m_btnGroup.gameObject.SetActive(false);
			else
				m_btnGroup.gameObject.SetActive(true);				
		}
		// Showing a message marks it read, so paging through saves every page as read.
		AddRead(info.id);
	}
	
	IEnumerator SetTimer(int ntime)
	{
		m_CountDownTimer.SetTimer(ntime, UITimer.TimerFormat.hh_mm_ss);
		yield return null;
	}
	
	/// <summary>
	/// "url" opens targetDetail with Application.OpenURL, "button" passes it to Module.Goto, and
	/// any other targetType does nothing.
	/// </summary>
	private void OnClickOK(GameObject obj)
	{
		if(null == m_sysMsgList || null == m_sysMsgList.msg)
			return;
		if(m_nIndex < 0 || m_nIndex >= m_sysMsgList.msg.Count)
			return;
        SystemMessageVO info = m_sysMsgList.msg[m_nIndex];				
		if(null == info)
			return;
		switch(info.targetType)
		{
		case "url":
			Application.OpenURL(info.targetDetail);
			break;
		case "button":
			Module.Goto(info.targetDetail, null);
			break;
		}
	}
	
    private void OnClickClose(GameObject obj)
    {
        Visiable = false;
    }
    
	/// <summary>
	/// At the last message Next stays put: with 3 messages, index 2 remains 2.
	/// </summary>
	private void OnClickNext(GameObject obj)
	{
		if(null == m_sysMsgList || null == m_sysMsgList.msg)
			return;
		m_nIndex ++;
		m_nIndex = m_nIndex >= m_sysMsgList.msg.Count ? m_sysMsgList.msg.Count - 1 : m_nIndex;
		SetCurrInfo(m_nIndex);
	}
	
	private void OnClickPrev(GameObject obj)
	{
		m_nIndex --;
		m_nIndex = m_nIndex < 0 ? 0 : m_nIndex;
		SetCurrInfo(m_nIndex);		
	}
	
	public void UpdateVisiable()
	{
		Visiable = !Visiable;
	}
	
	/// <summary>
	/// Setting true is ignored while GameStateFTE.IsInFte or with no messages. An accepted show
	/// resets to the first message, and every accepted change updates m_OpenState.
	/// </summary>
	public bool Visiable
	{
		get
		{
			if(null == m_Root)
				return false;
			return m_Root.gameObject.activeSelf;
		}
		set
		{
			if(null == m_Root)
				return;
			if(value && GameStateFTE.IsInFte)
				return;
			if(value && false == hasMessage)
				return;
			m_Root.gameObject.SetActive(value);
			m_OpenState = value;
			if(value)
			{				
				m_nIndex = 0;
				SetCurrInfo(m_nIndex);
			}
		}		
	}
	
	private bool VisiableTime
	{
		set
		{
			if(null == m_CountDownTimer)
				return;
			m_CountDownTimer.gameObject.SetActive(value);
		}
	}
	
	private bool VisiableNewMark
	{
		set
		{
			if(null == m_NewMarkNode)
				return;
			m_NewMarkNode.gameObject.SetActive(value);
		}		
	}

}
