/*
 * Chat channel that decides which packs each of its queues accepts.
 */
using PrivetorLab.IO;
using RENNOTO;

using System.Collections.Generic;

//message poll version
public class KChatChanel : KChannel<CBasePack>
{
    public KChatChanel(int queueNumber = 1) : base(queueNumber)
    {}
    
    protected Dictionary<int, long> tsDic = new Dictionary<int, long>() ;
    public static string UID = string.Empty;

    /// <summary>
    /// Always accepts a pack that has sent content. A received pack is accepted only if it has a
    /// sender other than UID and is not older than the last one accepted on that queue. With a last
    /// ts of 100, ts 99 is refused, while 100 or 101 is accepted and becomes the new mark.
    /// </summary>
    protected override bool isValidData (CBasePack t, int idx)
    {
        long ts = 0;
        tsDic.TryGetValue(idx, out ts);
        RecvContent content = t.recvContent;
        if (content == null)
            return false;
        
        if (t.content != null)
            return true;
        
        if (content.ts < ts || 
            content.userInfo == null || 
            content.userInfo.userId == KChatChanel.UID)
        {
            return false;
        }
        tsDic[idx] = content.ts;
        
        return true;
    }
}
