/*
 * Writes each message as one line starting with "[FC] " and a level prefix. Plain logs and
 * warnings go to standard output and errors go to standard error. Setting enabled to false
 * silences all three.
 */
using System;

namespace FC
{
    /// <summary>
    /// The framework's log. Messages take string.Format arguments.
    /// </summary>
    public static class Debug
    {
        public static bool enabled = true;

        public static void Log(string format, params object[] args)
        {
            Write(Console.Out, string.Empty, format, args);
        }

        public static void LogWarning(string format, params object[] args)
        {
            Write(Console.Out, "warning: ", format, args);
        }

        public static void LogError(string format, params object[] args)
        {
            Write(Console.Error, "error: ", format, args);
        }

        private static void Write(System.IO.TextWriter writer, string prefix, string format, object[] args)
        {
            if (!enabled)
            {
                return;
            }
            string text = format;
            // Without arguments, the format is written as it is, so braces in it are not read as
            // placeholders.
            if (args != null && args.Length > 0)
            {
                try
                {
                    text = string.Format(format, args);
                }
                catch (FormatException)
                {
                    // For a bad format, the raw text is written with the arguments appended. For
                    // example, "x {1}" with the one argument 5 gives "x {1} 5".
                    text = format + " " + string.Join(", ", Array.ConvertAll(args, a => Convert.ToString(a)));
                }
            }
            writer.WriteLine("[FC] " + prefix + text);
        }
    }
}
