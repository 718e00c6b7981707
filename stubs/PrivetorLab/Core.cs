// Stand-in for the PrivetorLab vendor SDK: core (PrivetorLab.Core): the action-handler callback,
// device information, time helpers, and the Facebook plugin types (FacebookSNS, FacebookSNSAgent,
// FacebookUserInfo), which here never log in.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PrivetorLab.Core
{
    // Callbacks from the SDK to the game (sockets, system, sign-in...).
    public interface IActionHandler
    {
        void handleAction(string type, object data, object sender);
    }

    public class DeviceInfo
    {
        public string systemLanguage;
        public string country_code;
        public string mobileId;
        public string osName;
        public string osVersion;
        public string carrierName;
    }

    public static class KPlatform
    {
        // The stand-in screen has a density of 1, so dip and px are the same.
        public const float Density = 1f;

        private static DeviceInfo info;

        public static DeviceInfo getDeviceInfo()
        {
            if (info == null)
            {
                info = new DeviceInfo();
                info.systemLanguage = "en";
                info.country_code = "US";
                info.mobileId = StableId();
                info.osName = Environment.OSVersion.Platform.ToString();
                info.osVersion = Environment.OSVersion.Version.ToString();
                info.carrierName = string.Empty;
            }
            return info;
        }

        public static bool OtherAudioIsPlaying()
        {
            return false;
        }

        public static int dip2px(float dip)
        {
            return (int)Math.Round(dip * Density);
        }

        public static float px2dip(int px)
        {
            return px / Density;
        }

        // The same id on every run on this machine, derived from the machine and user names.
        private static string StableId()
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
            return new Guid(hash).ToString("N");
        }
    }

    public static class KTime
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // Seconds as "HH:MM:SS" (hours may pass 99).
        public static string ts2HMS(long seconds)
        {
            if (seconds < 0)
                seconds = 0;
            return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, (seconds / 60) % 60, seconds % 60);
        }

        // Unix seconds to a UTC DateTime.
        public static DateTime FromUnixTime(long seconds)
        {
            return Epoch.AddSeconds(seconds);
        }
    }

    // ---- Facebook plugin: not available in the stand-in; every login fails. ----

    public class FacebookUserInfo
    {
        public string id, userName, firstName, middleName, lastName, name, gender, email,
            locale, birthday, link, country, state, city;
    }

    public static class FacebookSNSAgent
    {
#pragma warning disable 0067 // the stand-in never logs in, so some events are never raised
        public static event Action OnUserLoggedIn;
        public static event Action<string> OnUserFailedToLogIn;
        public static event Action<FacebookUserInfo> OnUserInfoArrived;
        public static event Action<string> OnFailedToGetUserInfo;
        public static event Action<string> OnStoryPostedWithFeedDialog;
        public static event Action<string> OnFailedToPostStoryWithFeedDialog;
#pragma warning restore 0067

        internal static void FailLogin(string error)
        {
            if (OnUserFailedToLogIn != null) OnUserFailedToLogIn(error);
        }

        internal static void FailPost(string error)
        {
            if (OnFailedToPostStoryWithFeedDialog != null) OnFailedToPostStoryWithFeedDialog(error);
        }
    }

    public class FacebookSNS
    {
        private static FacebookSNS instance;

        public static FacebookSNS Instance()
        {
            if (instance == null)
                instance = new FacebookSNS();
            return instance;
        }

        public void Init(string appId, string appSecret, bool channelUrl, bool oAuth, bool status,
            bool cookie, bool xfbml, bool frictionlessRequests, bool hideUnityDelegates,
            bool displayProgressHud, bool logging, string defaultProgressHudMessage, string locale)
        {
            Util.KDebug.Log("FacebookSNS.Init (stand-in: Facebook is not available)");
        }

        // Answers on the next main-loop frame with a failure.
        public void Login()
        {
            KMainLoop.Post(() => FacebookSNSAgent.FailLogin("not available"));
        }

        public void PostStoryWithFeedDialog(string to, string name, string caption, string description,
            string link, string picture, string source)
        {
            KMainLoop.Post(() => FacebookSNSAgent.FailPost("not available"));
        }
    }
}
