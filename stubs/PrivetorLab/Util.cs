// Stand-in for the PrivetorLab vendor SDK: utilities (PrivetorLab.Util): KDebug logging to the
// console, KUtil text filter, KFlag/BaseFlag switches and the KEncode request signature.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace PrivetorLab.Util
{
    public static class KDebug
    {
        public static void Log(string format, params object[] args)
        {
            Console.WriteLine(Format(format, args));
        }

        public static void LogError(string format, params object[] args)
        {
            Console.WriteLine("[ERROR] " + Format(format, args));
        }

        // Without arguments the text is printed as it is (it may hold braces).
        private static string Format(string format, object[] args)
        {
            if (format == null)
                return string.Empty;
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }
    }

    public static class KUtil
    {
        // Drops characters outside the Basic Multilingual Plane, i.e. those that take 4 bytes in
        // UTF-8 (emoji and the like). In UTF-16 they are surrogate pairs; lone surrogates go too.
        public static string filterInvalidUTF83Char(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (!char.IsSurrogate(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }

    // Named sets of switches. A flag that was never set reads as default(T).
    public class BaseFlag
    {
        private static readonly Dictionary<string, object> instances = new Dictionary<string, object>();

        public static KFlag<T> GetInstance<T>(string name)
        {
            string key = typeof(T).FullName + "/" + name;
            object flag;
            if (!instances.TryGetValue(key, out flag))
            {
                flag = new KFlag<T>(name);
                instances[key] = flag;
            }
            return (KFlag<T>)flag;
        }
    }

    public class KFlag<T> : BaseFlag
    {
        private readonly Dictionary<string, T> values = new Dictionary<string, T>();

        public readonly string name;

        public KFlag(string name)
        {
            this.name = name;
        }

        public T Get(string key)
        {
            T value;
            return values.TryGetValue(key, out value) ? value : default(T);
        }

        public void Set(string key, T value)
        {
            values[key] = value;
        }
    }

    public static class KEncode
    {
        // Fills outSig (16 bytes) with MD5(data + randKey). The int selects the scheme; this
        // stand-in has one. It is a request signature, not a secret.
        public static void Encode(int type, string data, string randKey, byte[] outSig)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes((data ?? string.Empty) + (randKey ?? string.Empty)));
            Array.Copy(hash, outSig, Math.Min(hash.Length, outSig.Length));
        }
    }
}
