// Stand-in for the PrivetorLab vendor SDK: native text input (PrivetorLab.NewInput, the iOS
// keyboard) and the Android chat bar (PrivetorLab.Input). There is no native keyboard or chat bar
// here, so opening, closing and configuring them does nothing and no result ever comes back.
using PrivetorLab.Core;

namespace PrivetorLab.NewInput
{
    public enum KIMAction
    {
        U_ActionSend_4,
    }

    public enum KInputResultAction
    {
        IME_SEND,
        IME_CLOSE,
        IME_SHOW,
    }

    public class KRect
    {
        public float height;
    }

    public class KInputExtraData
    {
        // The on-screen keyboard's size (IME_SHOW).
        public KRect keyboard;
    }

    public class KInputResult
    {
        public string inputText;
        public KInputResultAction action;
        public KInputExtraData extraData;
    }

    public interface IKInputTarget
    {
        void handleResut(KInputResult result);
    }

    public class KInputParameter
    {
        public bool clearAfterClickDone;
        public bool finishWhileTouchOut;
        public bool finishWhileClickDone;
        public int maxChars;
        public int width;
        public int height;
        public int x;
        public int y;
        public float keepKeyboardDistance;
        public KIMAction inputAction;
        public string text;
    }

    public static class KInputMgr
    {
        public static void openInput(IKInputTarget target, KInputParameter parameter)
        {
        }

        public static void closeInput()
        {
        }
    }
}

namespace PrivetorLab.Input
{
    public static class KChatBarMgr
    {
        public static bool DefaultToggle = false;

        public static void setChatType(string type)
        {
        }

        public static void setAcitionHandler(IActionHandler handler)
        {
        }

        public static void SetHint(string hint)
        {
        }

        public static void SetMaxChars(int maxChars)
        {
        }

        public static void closeChatBar()
        {
        }

        public static void setHideKeyBoardWhileTouchOut(bool hide)
        {
        }

        public static void setInputEnable(bool enable)
        {
        }

        public static void setSendButtonText(string text)
        {
        }

        public static void setSize(int width, int height)
        {
        }

        public static void showChatBar(bool show)
        {
        }

        public static void tweenToToggle(bool toggle, int duration)
        {
        }
    }
}
