/*
 * One chat packet, sent or received: an 8-byte header holding the type and the body length, then a
 * UTF-8 JSON body. An outgoing pack holds either ready JSON text or a content object, which is
 * serialized on its first encode. An incoming body is parsed into recvContent. CacheSend2Recv
 * gives a sent message a received form so a channel can hold it next to received ones.
 */
using System.Text;

using JsonFx.Json;
using PrivetorLab.Net;
using PrivetorLab.Util;

public class CBasePack : IKCommand,IKPack
{
    public int type;
    protected int length;
    
    public CBaseContent content;
    
    public RecvContent recvContent;

    protected string contentString;
    
    public CBasePack()
    {}
    
    public CBasePack(string contentString)
    {
        this.contentString = contentString;
    }
    
    public CBasePack(CBaseContent content)
    {
        this.content = content;
    }

    #region IKCommnad implementation
    /// <summary>
    /// Layout is int type, int body byte count, then the body; a 20-byte body gives a 28-byte pack.
    /// The serialized text is kept, so later encodes reuse it.
    /// </summary>
    public byte[] EncodeToSend()
    {
        if (contentString == null)
            contentString = content.ToJsonString();
        byte[] bodyBuff = Encoding.UTF8.GetBytes(contentString);
        int packSize = 8 + bodyBuff.Length;

        KByteStream buffer = new KByteStream(packSize);
        buffer.Endian = CConst.SOCKET_ENDIAN;
        
        buffer.Write(type);
        buffer.Write(bodyBuff.Length);
        buffer.Write(bodyBuff);
        KDebug.Log("EncodeToSend:{0}",packSize);
        return buffer.BytesArray;
    }
    #endregion

    #region IKPack implementation

    /// <summary>
    /// Only the body bytes arrive here; the pack manager reads the header and sets type.
    /// </summary>
    public void DecodeByte(byte[] buffer, int offset, int length)
    {
        string content = Encoding.UTF8.GetString(buffer, offset, length);

        recvContent = JsonReader.Deserialize<RecvContent>(content);

        KDebug.Log("....Decode Recv offset:{0},length:{1}",offset,length);
    }
    #endregion

    /// <summary>
    /// Stamps the sent message with the given user info and the current time, so it can be cached
    /// like a received one.
    /// </summary>
    public void CacheSend2Recv(CUserInfo info)
    {
        recvContent = new RecvContent(); 
        recvContent.userInfo = info;
        recvContent.msg = content.msg;
        recvContent.group = content.group;
        recvContent.ts = FC.Time.Now;
    }
    
}
