// Stand-in for the PrivetorLab vendor SDK: sockets (PrivetorLab.Net): packs and commands, and
// KBasePackMgr, the step-by-step frame decoder a socket feeds with received bytes.
using System;
using System.Collections.Generic;
using PrivetorLab.Util;

namespace PrivetorLab.Net
{
    // Something that can be sent: it encodes itself to the bytes of one frame.
    public interface IKCommand
    {
        byte[] EncodeToSend();
    }

    // Something that can be received: it decodes the body bytes of one frame.
    public interface IKPack
    {
        void DecodeByte(byte[] buffer, int offset, int length);
    }

    // Decoding steps of a frame. A pack is complete when its last step (CONTENT for a two-step
    // manager) has been decoded.
    public static class PackStep
    {
        public const int HEAD = 0;
        public const int CONTENT = 1;
    }

    // The byte size each step needs, and the step the decoder is at.
    public class KPackStatusMgr
    {
        private readonly int[] sizes;

        public int step = PackStep.HEAD;

        public KPackStatusMgr(int maxStep)
        {
            sizes = new int[Math.Max(maxStep, 1)];
        }

        public void SetStepSize(int size, int step)
        {
            if (size < 0)
                throw new ArgumentOutOfRangeException("size", "negative step size " + size);
            sizes[step] = size;
        }

        public int GetStepSize(int step)
        {
            return sizes[step];
        }
    }

    // How to use it (the decode driver):
    //   - Feed(bytes, offset, count, packs) appends received bytes to the manager's own buffer.
    //   - While that buffer holds at least the size of the current step, exactly that many bytes
    //     are moved into byteStream (which is emptied first) and DecodePackWithStep(step) runs;
    //     what it returns is the next step.
    //   - When the last step (CONTENT) has run, curPack is complete: it is added to packs, a new
    //     curPack is made and decoding goes back to HEAD. The raw bytes of each finished frame
    //     are kept in the same order in frames (for debug logging).
    //   - Bytes that are not yet enough for a step wait in the buffer for the next Feed, so a
    //     frame split over several reads decodes, and several frames in one read all decode.
    //   - If a step throws, the error goes to decodeErrorHandler (or the log), that pack is
    //     dropped and decoding goes back to HEAD.
    public abstract class KBasePackMgr<T> where T : IKPack, new()
    {
        public KPackStatusMgr pstatusMgr;
        public KByteStream byteStream;
        public T curPack;
        public Action<Exception> decodeErrorHandler;

        protected readonly int maxStep;
        protected readonly Endian endian;

        private readonly KByteStream incoming;
        private readonly KByteStream frame;

        // bufferKB only sizes the initial receive buffer (it grows when needed).
        protected KBasePackMgr(int maxStep, Endian endian, int bufferKB)
        {
            this.maxStep = Math.Max(maxStep, 1);
            this.endian = endian;
            int capacity = Math.Max(bufferKB, 1) * 1024;
            pstatusMgr = new KPackStatusMgr(this.maxStep);
            byteStream = new KByteStream(capacity);
            byteStream.Endian = endian;
            incoming = new KByteStream(capacity);
            incoming.Endian = endian;
            frame = new KByteStream(capacity);
            curPack = new T();
            KPostInit();
        }

        // Set-up after construction, e.g. the HEAD step size.
        protected virtual void KPostInit()
        {
        }

        // Decodes the bytes of one step, now in byteStream, into curPack; returns the next step.
        protected abstract int DecodePackWithStep(int step);

        public virtual IKPack DecodeByte(byte[] buffer, int offset, int length)
        {
            return null;
        }

        public virtual byte[] EncodeToSend(IKCommand cmd)
        {
            return cmd.EncodeToSend();
        }

        protected void SetStepSize(int size, int step)
        {
            pstatusMgr.SetStepSize(size, step);
        }

        // The size of the current step.
        protected int GetStepSize()
        {
            return pstatusMgr.GetStepSize(pstatusMgr.step);
        }

        // Bytes received and waiting for the rest of their step.
        public int PendingSize
        {
            get { return incoming.ReadableSize; }
        }

        // Drops any partial frame and starts again at HEAD (e.g. on a new connection).
        public void ResetDecoder()
        {
            incoming.Reset();
            byteStream.Reset();
            frame.Reset();
            pstatusMgr.step = PackStep.HEAD;
            curPack = new T();
        }

        // The decode driver, see the comment on the class. Returns how many packs it finished.
        public int Feed(byte[] data, int offset, int count, List<T> packs, List<byte[]> frames = null)
        {
            incoming.Write(data, offset, count);
            int finished = 0;
            while (incoming.ReadableSize >= GetStepSize())
            {
                int step = pstatusMgr.step;
                int size = GetStepSize();
                byteStream.Reset();
                incoming.ReadByteToStream(byteStream, size);
                frame.Write(byteStream.BytesArray);
                try
                {
                    int next = DecodePackWithStep(step);
                    if (next < 0 || next >= maxStep)
                        throw new InvalidOperationException("KBasePackMgr: no step " + next);
                    if (step >= maxStep - 1)
                    {
                        packs.Add(curPack);
                        if (frames != null)
                            frames.Add(frame.BytesArray);
                        finished++;
                        StartNextPack();
                    }
                    else
                    {
                        pstatusMgr.step = next;
                    }
                }
                catch (Exception ex)
                {
                    if (decodeErrorHandler != null)
                        decodeErrorHandler(ex);
                    else
                        KDebug.LogError("KBasePackMgr: pack dropped: {0}", ex.Message);
                    StartNextPack();
                }
            }
            return finished;
        }

        private void StartNextPack()
        {
            curPack = new T();
            frame.Reset();
            pstatusMgr.step = PackStep.HEAD;
        }
    }
}
