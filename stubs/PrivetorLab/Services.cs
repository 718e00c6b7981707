// Stand-in for the PrivetorLab vendor SDK: device services with no device behind them:
// system (KSysMgr), ads/analytics/support (KADS, ADX), local push (PushMgr, OLAdapter,
// OtherLevelsSDK) and Google Play Games sign-in (KGoogleService, never signed in).
// They log what they are asked and answer on the main loop where the game waits for an answer.
using System;
using System.Collections.Generic;
using PrivetorLab.Core;
using PrivetorLab.Util;

namespace PrivetorLab.Sys
{
    public class KSysMgr
    {
        // The advertising id this stand-in reports (there is no ad service).
        public const string LocalGAID = "00000000-0000-0000-0000-000000000001";

        private static KSysMgr instance;
        private IActionHandler handler;

        public static KSysMgr getInstance()
        {
            if (instance == null)
                instance = new KSysMgr();
            return instance;
        }

        public void setAcitionHandler(IActionHandler handler)
        {
            this.handler = handler;
        }

        // Answers "ac_ongetgaid" with the id on a later main-loop frame.
        public void CallNativeGAID()
        {
            KMainLoop.Post(() =>
            {
                if (handler != null)
                    handler.handleAction("ac_ongetgaid", LocalGAID, this);
            });
        }

        public string GetGAID()
        {
            return LocalGAID;
        }
    }
}

namespace PrivetorLab.ADS
{
    public static class KADS
    {
        public static void InitMAT()
        {
            KDebug.Log("KADS.InitMAT (stand-in: no ad tracking)");
        }

        public static void InitFacebook()
        {
            KDebug.Log("KADS.InitFacebook (stand-in: no ad tracking)");
        }

        public static void StartNewRelic()
        {
            KDebug.Log("KADS.StartNewRelic (stand-in: no monitoring)");
        }

        public static void OpenUserVoice(int uid, string userName)
        {
            KDebug.Log("KADS.OpenUserVoice uid:{0} name:{1} (stand-in: no support page)", uid, userName);
        }

        public static void OpenAppRating(bool inApp)
        {
            KDebug.Log("KADS.OpenAppRating {0} (stand-in: no store page)", inApp);
        }
    }
}

namespace PrivetorLab.Adx
{
    public static class ADX
    {
        public static void reportAppOpen()
        {
            KDebug.Log("ADX.reportAppOpen (stand-in)");
        }

        public static void SendAdXEvent(string name, string data, string currency)
        {
            KDebug.Log("ADX.SendAdXEvent {0} (stand-in)", name);
        }
    }
}

namespace PrivetorLab.KPush
{
    public class LocalPush
    {
        public string message;
        public int secondsFromNow;
        public int id;
        public DateTime scheduledAt;
    }

    // Local notifications are only recorded (there is no device to show them).
    public static class PushMgr
    {
        public static readonly List<LocalPush> scheduled = new List<LocalPush>();

        public static void init()
        {
            KDebug.Log("PushMgr.init (stand-in)");
        }

        public static void clearAllLocalPush()
        {
            scheduled.Clear();
        }

        public static void localPush(string message, int secondsFromNow, int id)
        {
            LocalPush push = new LocalPush();
            push.message = message;
            push.secondsFromNow = secondsFromNow;
            push.id = id;
            push.scheduledAt = DateTime.UtcNow;
            scheduled.Add(push);
            KDebug.Log("PushMgr.localPush in {0}s: {1}", secondsFromNow, message);
        }
    }
}

namespace PrivetorLab.OL
{
    public static class OLAdapter
    {
        // No push service registers here.
        public static bool olRegistered = false;
    }
}

namespace PrivetorLab.Social
{
    // Google Play Games: nobody is ever signed in.
    public class KGoogleService
    {
        private static KGoogleService instance;
        private IActionHandler handler;

        public static KGoogleService getInstance()
        {
            if (instance == null)
                instance = new KGoogleService();
            return instance;
        }

        public void setAcitionHandler(IActionHandler handler)
        {
            this.handler = handler;
        }

        // Answers "ac_login_result" false on a later main-loop frame.
        public void AuthehticatLocalUser()
        {
            KMainLoop.Post(() =>
            {
                if (handler != null)
                    handler.handleAction("ac_login_result", false, this);
            });
        }

        public bool IsSignInGameServices()
        {
            return false;
        }

        public string GetGoogleAccountName()
        {
            return string.Empty;
        }

        public void LookUpQuest()
        {
        }

        public void QuaryAvailableQuests()
        {
        }

        public void ShowAchievements()
        {
        }

        public void ShowLeaderboard()
        {
        }

        public void SubmitScore(string leaderboardId, long score)
        {
        }

        public void UnlockAchievement(string achievementId)
        {
        }
    }
}

// OtherLevels push SDK (global namespace in the game's code).
public static class OtherLevelsSDK
{
    public static void ClearLocalNotificationsPending()
    {
    }
}
