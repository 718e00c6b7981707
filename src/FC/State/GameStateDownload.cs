/*
 * Runs a bundle download step between game states. Callers store the target state, its enter data
 * and bundle names in the shared static DownloadData and activate this state. OnEnter keeps the
 * bundles the default CoreOTA instance lacks and starts a coroutine that, when any are missing,
 * shows a loading screen and downloads them one by one while updating a count text and the
 * progress value. Afterwards it goes to or pushes the stored state and disables itself, while
 * OnUpdate eases the shown bar toward the real progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FC.UI;
using RENNOTO;

namespace FC.State
{
    public class DownloadData
    {
        public object nextParam;
        public bool isClear = false;
        public bool isGoto = true;
        public string nextState = string.Empty;
        public List<string> otaList = new List<string>();
    }

	public class GameStateDownload : GameState
	{
        public const string StateName = "Download";
        /// <summary>
        /// Static and shared: it is read only after all downloads finish, so a later GotoState or
        /// PushState call during downloads replaces the target.
        /// </summary>
        private static DownloadData data_ = new DownloadData();
        private UIScreen uiLoading;
        public static bool isShow = false;
        public static float progress_ = 0;
        public static float progressAnim_ = 0;
        public static float smooth_ = 1;
        /// <summary>
        /// Velocity that Mathf.SmoothDamp carries from frame to frame in OnUpdate.
        /// </summary>
        private float speed_ = 0;
        private List<string> needDownload = new List<string>();

        public static float progress
        {
            get { return progress_; }
            // Kept within 0 to 1; for example 1.2 is stored as 1.
            set { progress_ = Mathf.Clamp01(value); }
        }

        public static float smooth
        {
            get { return smooth_; }
            set { smooth_ = value; }
        }

        public static void Reset()
        {
            progress_ = 0;
            progressAnim_ = 0;
        }

		public override string id {
			get { return StateName; }
		}

		public override bool IsStatic {
			get { return true; }
		}

		public override void Initialize()
		{
		}

        public static void GotoState(string id, object data, List<string> otaList, bool clear = false)
        {
            data_.isGoto = true;
            data_.nextState = id;
            data_.nextParam = data;
            data_.otaList = otaList;
            data_.isClear = clear;
            GameState.ActiveState("Download", null, true);
        }

        public static void PushState(string id, object data, List<string> otaList)
        {
            // isClear is left as set by an earlier GotoState, but only the goto path reads it.
            data_.isGoto = false;
            data_.nextState = id;
            data_.nextParam = data;
            data_.otaList = otaList;
            GameState.ActiveState("Download", null, true);
        }

        protected override void OnEnter(object data)
        {
            needDownload.Clear();
            if (data_ != null && data_.otaList != null)
            {
                foreach (var ota in data_.otaList)
                {
                    // Only bundles not already present are queued, so a list that is fully present
                    // leads straight to the next state.
                    if (!CoreOTA.GetInstance("default").ExistBundle(ota, string.Empty))
                    {
                        needDownload.Add(ota);
                    }
                }
            }
            Coroutines.Run(StartDownload());
        }
		
		protected override void OnLeave()
		{
			isShow = false;
			uiLoading = null;
            ClearScreensCreated();
			progress_ = 0;
		}

        public IEnumerator StartDownload()
        {
            int total = needDownload.Count;
            int current = 0;
            // With nothing to download no screen is created and the coroutine goes straight to the
            // state change.
            if (total > 0)
            {
                uiLoading = CreateScreen("OTALoading");
                PushScreen(uiLoading, UIScreenIndex.Tutorial);
                isShow = true;

                UINode bg = uiLoading.GetUINode("ID_BG");
                bg.SetData("Loading/black");

                UINode languageNode = uiLoading.GetUINode("language_id");
                languageNode.SetData(AppMgr.GetAppLang());

                UITextureAdapter ad = bg.gameObject.AddComponent<UITextureAdapter>();
                ad.widget = bg as UIWidget;
                ad.Applay();

                // Progress is reset before the first bar update so the bar starts at 0, and the
                // yield waits one frame before the first download.
                Reset();
                UpdateProgress();
                SetText(string.Empty);
                yield return null;
                foreach (var ota in needDownload)
                {
                    // The text shows the completed count before each download; with 3 bundles it
                    // reads 0 / 3, 1 / 3, 2 / 3, and progress becomes 1/3, 2/3 and 1 after each.
                    SetText(string.Format("{0} / {1}", current, total));
                    yield return Coroutines.Run(CoreOTA.GetInstance("default").DownLoadOTA(ota, string.Empty));

                    current++;
                    progress = current * 1f / total;
                }
            }   
            if (data_ != null)
            {
                if (data_.isGoto)
                {
                    GameState.GotoState(data_.nextState, data_.nextParam, data_.isClear);
                }
                else
                {
                    GameState.PushState(data_.nextState, data_.nextParam);
                }
                
            }  
            // The download state is disabled only after the next state has been entered or pushed.
            GameState.DisableState("Download");
        }

        public override void OnUpdate()
        {
            if (isShow && uiLoading != null)
            {
                // SmoothDamp moves the shown value toward progress_ with a 0.5 second smoothing
                // time, using speed_ as its carried velocity.
                progressAnim_ = Mathf.SmoothDamp(progressAnim_, progress_, ref speed_, 0.5f);
                progressAnim_ = Mathf.Clamp01(progressAnim_);
                UpdateProgress();
            }
        }

        protected void UpdateProgress()
        {
            // Requires uiLoading; it is called only after the loading screen is created, and
            // OnUpdate checks it first.
            UINode node = uiLoading.GetUINode("ID_Progress");
            node.SetData(progressAnim_);
        }

        private void SetText(string str)
        {
            UINode node = uiLoading.GetUINode("ID_ProgressText");
            node.SetData(str);
        }
	}
}
