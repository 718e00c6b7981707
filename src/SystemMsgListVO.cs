using System.Collections.Generic;

/// <summary>
/// The announcements the server sends after login, shown one page each by LoginMessageDataLink.
/// </summary>
public class SystemMsgListVO
{
    public List<SystemMessageVO> msg = new List<SystemMessageVO>();
}
