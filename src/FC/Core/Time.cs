using System;

namespace FC
{
    /// <summary>
    /// Game time: server-style posix seconds, and the engine's frame times.
    /// </summary>
    public static class Time
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static int Now
        {
            get { return (int)(DateTime.UtcNow - epoch).TotalSeconds; }
        }

        public static float deltaTime
        {
            get { return UnityEngine.Time.deltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return UnityEngine.Time.realtimeSinceStartup; }
        }

        /// <summary>Seconds from the posix time given until now.</summary>
        public static int Since(int posixTime)
        {
            return Now - posixTime;
        }

        public static DateTime FromPosixTime(long posixTime)
        {
            return epoch.AddSeconds(posixTime).ToLocalTime();
        }
    }
}
