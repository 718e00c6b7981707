// Stand-in for the PrivetorLab vendor SDK: sockets (PrivetorLab.Net): KByteStream, a growable
// byte buffer with a read position and a write position, and its Endian setting.
using System;
using System.Text;

namespace PrivetorLab.Net
{
    public enum Endian
    {
        BIG_ENDIAN,
        LITTLE_ENDIAN,
    }

    public class KByteStream
    {
        private byte[] buffer;
        private int readPos;
        private int writePos;

        public Endian Endian { get; set; } = Endian.BIG_ENDIAN;

        public KByteStream() : this(256)
        {
        }

        public KByteStream(int capacity)
        {
            buffer = new byte[Math.Max(capacity, 16)];
        }

        // A stream holding a copy of data, ready to be read.
        public KByteStream(byte[] data) : this(data == null ? 0 : data.Length)
        {
            if (data != null)
                Write(data);
        }

        // Bytes written and not yet read.
        public int ReadableSize
        {
            get { return writePos - readPos; }
        }

        // The readable bytes, as a new array.
        public byte[] BytesArray
        {
            get
            {
                byte[] result = new byte[ReadableSize];
                Buffer.BlockCopy(buffer, readPos, result, 0, result.Length);
                return result;
            }
        }

        // Empties the stream.
        public void Reset()
        {
            readPos = 0;
            writePos = 0;
        }

        // ---- writing ----

        public void Write(int value)
        {
            EnsureSpace(4);
            uint v = (uint)value;
            if (Endian == Endian.BIG_ENDIAN)
            {
                buffer[writePos] = (byte)(v >> 24);
                buffer[writePos + 1] = (byte)(v >> 16);
                buffer[writePos + 2] = (byte)(v >> 8);
                buffer[writePos + 3] = (byte)v;
            }
            else
            {
                buffer[writePos] = (byte)v;
                buffer[writePos + 1] = (byte)(v >> 8);
                buffer[writePos + 2] = (byte)(v >> 16);
                buffer[writePos + 3] = (byte)(v >> 24);
            }
            writePos += 4;
        }

        public void Write(byte[] data)
        {
            if (data != null)
                Write(data, 0, data.Length);
        }

        public void Write(byte[] data, int offset, int count)
        {
            if (count <= 0)
                return;
            EnsureSpace(count);
            Buffer.BlockCopy(data, offset, buffer, writePos, count);
            writePos += count;
        }

        // ---- reading ----

        public int ReadInt()
        {
            Need(4);
            int b0 = buffer[readPos], b1 = buffer[readPos + 1], b2 = buffer[readPos + 2], b3 = buffer[readPos + 3];
            readPos += 4;
            if (Endian == Endian.BIG_ENDIAN)
                return (b0 << 24) | (b1 << 16) | (b2 << 8) | b3;
            return (b3 << 24) | (b2 << 16) | (b1 << 8) | b0;
        }

        // Reads length bytes as UTF-8; -1 reads everything that remains.
        public string ReadString(int length)
        {
            if (length < 0)
                length = ReadableSize;
            Need(length);
            string s = Encoding.UTF8.GetString(buffer, readPos, length);
            readPos += length;
            return s;
        }

        public void ReadSkip(int count)
        {
            Need(count);
            readPos += count;
        }

        // Moves count bytes from this stream to the end of dst.
        public void ReadByteToStream(KByteStream dst, int count)
        {
            Need(count);
            dst.Write(buffer, readPos, count);
            readPos += count;
        }

        // Lower-case hex, two digits per byte.
        public static string ConvertByteToString(byte[] data)
        {
            return data == null ? string.Empty : Convert.ToHexString(data).ToLowerInvariant();
        }

        private void Need(int count)
        {
            if (count < 0 || count > ReadableSize)
                throw new InvalidOperationException("KByteStream: cannot read " + count + " bytes, " + ReadableSize + " readable");
        }

        // Makes room for count more bytes: first by dropping what was read, then by growing.
        private void EnsureSpace(int count)
        {
            if (writePos + count <= buffer.Length)
                return;
            int readable = ReadableSize;
            if (readPos > 0)
            {
                Buffer.BlockCopy(buffer, readPos, buffer, 0, readable);
                readPos = 0;
                writePos = readable;
            }
            if (writePos + count > buffer.Length)
            {
                byte[] bigger = new byte[Math.Max(buffer.Length * 2, writePos + count)];
                Buffer.BlockCopy(buffer, 0, bigger, 0, writePos);
                buffer = bigger;
            }
        }
    }
}
