/*
 * Frame encodes a pack the way an outgoing chat message is encoded. The test joins two such frames
 * into one stream and feeds it to ChatPackMgr in two reads, cut inside the first frame, to check
 * that the frames are put back together in order.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class ChatFrameTests
{
    /// <summary>
    /// The type is set on the pack after it is built from the content, so it goes into the encoded
    /// bytes.
    /// </summary>
    private static byte[] Frame(int type, string msg, string group)
    {
        CSendContent content = new CSendContent();
        content.msg = msg;
        content.group = group;
        CBasePack pack = new CBasePack(content);
        pack.type = type;
        return pack.EncodeToSend();
    }

    [Fact]
    public void FramesSplitAndJoinedAcrossReadsDecodeToTheMessagesSent()
    {
        byte[] first = Frame(CConst.CType.MSG_GLOBAL, "hello, world", "W_1");
        byte[] second = Frame(CConst.CType.MSG_WHISPER_F, "psst", null);
        byte[] stream = first.Concat(second).ToArray();
        ChatPackMgr mgr = new ChatPackMgr();
        List<CBasePack> packs = new List<CBasePack>();

        // The first read ends inside the first frame's body, the second carries the rest of it
        // and the whole second frame.
        int cut = first.Length - 3;
        // The first read stops 3 bytes short of the end of the first frame. Feed must hold those
        // bytes and produce no pack yet.
        mgr.Feed(stream, 0, cut, packs);
        Assert.Empty(packs);
        mgr.Feed(stream, cut, stream.Length - cut, packs);

        Assert.Equal(2, packs.Count);
        Assert.Equal(CConst.CType.MSG_GLOBAL, packs[0].type);
        Assert.Equal("hello, world", packs[0].recvContent.msg);
        Assert.Equal("W_1", packs[0].recvContent.group);
        Assert.Equal(CConst.CType.MSG_WHISPER_F, packs[1].type);
        Assert.Equal("psst", packs[1].recvContent.msg);
        // A group left null when sending is still null after decoding.
        Assert.Null(packs[1].recvContent.group);
    }
}
