/*
 * Keeps a priority-sorted list of GameObjects that answer the Escape key, in one component found
 * or created on demand and kept across scene loads. RegisterResponse adds the enclosing UIScreen's
 * layer to the given priority, so responders on higher screens come first; UnRegisterResponse
 * removes every entry for an object. In Update, a released Escape key or the frameEscape flag
 * sends the stored method name to the top entry through SendMessage. With no usable entry,
 * ExitGame offers a quit dialog only when the top state is chrome.
 */
using UnityEngine;
using System.Collections.Generic;
using FC.UI;
using FC;
using System;

public class EscapeResponseManager : MonoBehaviour
{
    class Response
    {
        public Response(int p)
        {
            priority_ = p;
        }
        public int priority
        {
            get
            {
                return priority_;
            }
        }
        int priority_;
        public GameObject gameObject;
        public string functionName;
    }

    /// <summary>
    /// Static so the static methods can read it; the instance's OnEnable and OnDisable set it, and
    /// it stays false until an instance is enabled.
    /// </summary>
    static bool isActive_ = false;
    static EscapeResponseManager instance_ = null;
    public static void CreateInstance()
    {
        if (instance_ == null)
        {
            // A manager already in the scene is reused before a new persistent object is made, so
            // the static methods work on one list.
            instance_ = FindObjectOfType(typeof(EscapeResponseManager)) as EscapeResponseManager;
            if (instance_ == null)
            {
                var obj = new GameObject("EscapeResponse");
                DontDestroyOnLoad(obj);
                instance_ = obj.AddComponent<EscapeResponseManager>();
            }
        }
    }
    public void OnEnable()
    {
        isActive_ = true;
    }
    public void OnDisable()
    {
        isActive_ = false;
    }

    List<Response> responseList_ = new List<Response>();
    public static void RegisterResponse(GameObject obj, string fName, int priority = 0)
    {
        CreateInstance();
        var screen = obj.GetComponentInParent<UIScreen>();
        if (screen != null)
        {
            // Example: priority 1 on a screen with layer 10 is stored as 11.
            priority += screen.layer;
        }
        instance_.AddResponse(obj, fName, priority);
    }
    public static void UnRegisterResponse(GameObject obj)
    {
        // While no manager is enabled, unregistering does nothing and, unlike RegisterResponse,
        // never creates the instance.
        if (!isActive_)
        {
            return;
        }
        CreateInstance();
        instance_.DelResponse(obj);
    }

    void AddResponse(GameObject obj, string fName, int priority = 0)
    {
        var find = responseList_.Find(e =>
        {
            return e.gameObject == obj;
        });
        // Each object holds at most one entry; a second registration is rejected with a warning
        // and keeps the first priority and method name.
        if (find != null)
        {
            FC.Debug.LogWarning("Repeate Register response to Escape");
            return;
        }
        var res = new Response(priority);
        res.gameObject = obj;
        res.functionName = fName;

        responseList_.Add(res);
        // Sorted highest priority first so Update only reads index 0; List.Sort is not stable, so
        // among equal priorities which entry comes first is not fixed.
        responseList_.Sort((x,y)=>{
            return x.priority > y.priority ? -1 : (x.priority < y.priority ? 1 : 0);
        });
    }
    void DelResponse(GameObject obj)
    {
        responseList_.RemoveAll(e =>
        {
            return e.gameObject == obj;
        });
        responseList_.Sort((x, y) =>
        {
            return x.priority > y.priority ? -1 : (x.priority < y.priority ? 1 : 0);
        });
    }

    /// <summary>
    /// Other code can set this to act as an Escape press on the next Update; it is cleared when
    /// read, and also cleared without effect while GameStateFTE.IsInFte is true.
    /// </summary>
    public static bool frameEscape = false;

    public void Update()
    {
        if (GameStateFTE.IsInFte)
        {
            frameEscape = false;
            return;
        }
        if (Input.GetKeyUp(KeyCode.Escape) || frameEscape)
        {
            frameEscape = false;
            // An empty list or a destroyed top object leads to ExitGame rather than to the next
            // entry.
            if (responseList_.Count > 0 && responseList_[0] != null && responseList_[0].gameObject != null)
            {
                var req = responseList_[0];
                req.gameObject.SendMessage(req.functionName, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                ExitGame();
            }
        }
    }

    private void ExitGame()
    {
        var stateManager = Facade.Instance.stateManager;
        // Only with chrome as the top state is a confirm dialog pushed, whose OK answer quits the
        // application; otherwise just a log line is written.
        if (null != stateManager && !string.IsNullOrEmpty(stateManager.GetTopStateName()) && stateManager.GetTopStateName().Equals("chrome"))
        {
            string content = StringUtil.GetString("common.restartGame");
            ConfirmDialogeData.ConfirmCallBack callback = (bool yes) =>
            {
                if (yes)
                {
                    Application.Quit(); 
                }

            };
            ConfirmDialogeData confirmDialogeData = new ConfirmDialogeData(content, "Tip",
                ConfirmDialogeData.ButtonFlag.Both, callback);
            stateManager.PushState("confirmDialoge", confirmDialogeData);
        }
        else
        {
            FC.Debug.Log("Detected no response back key!!!!!!!!!!!!!!!");
        }
    }
}
