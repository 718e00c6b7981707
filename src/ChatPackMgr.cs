/*
 * Splits the chat byte stream into packs in two steps. The HEAD step reads 8 bytes, the type and
 * the body length, and sets the size of the CONTENT step to that length. The CONTENT step copies
 * the body into a scratch stream and hands it to the current pack. Encoding is left to each
 * command.
 */
using UnityEngine;

using PrivetorLab.Net;
using PrivetorLab.Util;


using FC;

public class ChatPackMgr : KBasePackMgr<CBasePack>
{
    protected KByteStream tmpBS = new KByteStream();
    const int MAX_STEP = 2;
    public ChatPackMgr()
        :base(MAX_STEP, CConst.SOCKET_ENDIAN, 10)
    {
    }
    
    protected override void KPostInit()
    {
        base.KPostInit();
        // The head is fixed at two 4-byte ints.
        pstatusMgr.SetStepSize(8, PackStep.HEAD);
    }
    
    protected override int DecodePackWithStep(int step)
    {
        int nextStep = PackStep.HEAD;
        switch(step)
        {
            case PackStep.HEAD:
                nextStep = DecodeHead();
                break;
            case PackStep.CONTENT:                
                nextStep = DecodeContent();
                break;
        }
        return nextStep;
    }
    
    public override IKPack DecodeByte(byte[] buffer, int offset, int length)
    {
        // Decoding runs through the step methods, so this entry point returns nothing.
        return null;
    }
    
    public override byte[] EncodeToSend(IKCommand cmd)
    {
        return cmd.EncodeToSend();
    }
    
    protected int DecodeHead()
    {
        int type = byteStream.ReadInt();
        int size = byteStream.ReadInt();
        
        curPack.type = type;
        SetStepSize(size, PackStep.CONTENT);
        // A header of type 20 and size 57 makes the next step wait for 57 body bytes.
        return PackStep.CONTENT;
    }

    protected int DecodeContent()
    {
        int stepSize = GetStepSize();

        // The scratch stream is reused across packs, so it is cleared before each body.
        tmpBS.Reset();
        
        byteStream.ReadByteToStream(tmpBS, stepSize);
        curPack.DecodeByte(tmpBS.BytesArray, 0, tmpBS.ReadableSize);

        // Bytes left over after the body are only logged.
        if (byteStream.ReadableSize > 0)
        {
            KDebug.LogError("Chat Pack Mgr ... remain:{0}",byteStream.ReadableSize);
        }
        
        return PackStep.CONTENT;
    }
}
