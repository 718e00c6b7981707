/*
 * Shows a modal confirm dialog above a mask screen in the Error screen group, driven by a
 * ConfirmDialogeData passed as enter data. OnEnter builds the screen, fills the text, shows or
 * hides the OK, Cancel and Buy panels by buttonFlag, lays out panels, wires click handlers, then
 * registers OK and Cancel with EscapeResponseManager. Each click pops the state when the data's
 * ShouldPop allows it and then calls confirmCallBack with true for OK and Buy, false for Cancel.
 * Content can be replaced while open through the UpdateContent event, and OnLeave unregisters the
 * buttons before removing both screens.
 */
using UnityEngine;
using FC.UI;

namespace FC.State
{
    class GameStateConfirmDialoge : GameState
    {
        public const string StateName = "confirmDialoge";
        public const string UpdateContent = "GameStateConfirmDialoge_updateContent";//UpdateContent事件编号
        /// <summary>
        /// 传递进来的数据
        /// </summary>
        ConfirmDialogeData confirmDialogeData;

        /// <summary>
        /// 对话框屏幕
        /// </summary>
        UIScreen confirmDialoge;
        UINode okPanel;
        UINode cancelPanel;

        UIScreen backMaskScreen;

        public override string id
        {
            get { return StateName; }
        }

        public override bool HidePrevious
        {
            get
            {
                return false;
            }
        }

        public override void Initialize()
        {
            // Subscribed once at initialization; OnUpdateContent drops events when no dialog is
            // open because OnLeave sets confirmDialoge to null.
            Facade.Instance.emitter.On<ConfirmDialogeData>(UpdateContent, OnUpdateContent);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        protected override void OnEnter(object data)
        {
            // The mask is pushed into the Error group before the dialog screen; OnLeave removes
            // both by name.
            ShowMask(true);

            confirmDialoge = CreateScreen(StateName);
            // While the held data is locked, new enter data is ignored and the held dialog content
            // is shown again; otherwise the enter data must be a ConfirmDialogeData, since the
            // lines after this read its fields.
            if (confirmDialogeData == null || !confirmDialogeData.locked)
            {
                confirmDialogeData = data as ConfirmDialogeData;
            }
            SetConfirmDialogeData(confirmDialoge, confirmDialogeData);

            okPanel = confirmDialoge.GetUINode("ButtonOKPanel");
            cancelPanel = confirmDialoge.GetUINode("ButtonCancelPanel");

            // Unified positions are screen fractions: with Both, OK sits at x 0.25 and Cancel at x
            // 0.75, both at y 0.7; OK alone is centred at 0.5, 0.75. Other flags keep the prefab
            // positions.
            if (confirmDialogeData.buttonFlag == ConfirmDialogeData.ButtonFlag.Both)
            {
                Vector2 pos = new Vector2(0.25f, 0.7f);
                okPanel.unifiedPosition = pos;

                pos.x = 0.75f;
                cancelPanel.unifiedPosition = pos;
            }
            else if (confirmDialogeData.buttonFlag == ConfirmDialogeData.ButtonFlag.OK)
            {
                Vector2 pos = new Vector2(0.5f, 0.75f);
                okPanel.unifiedPosition = pos;
            }

            UINode btn = confirmDialoge.GetUINode("ButtonCancel");
            // Unity's bool conversion is false for a missing or destroyed node, so absent buttons
            // get no handler.
            if (btn)
            {
                UIEventListener listener = UIEventListener.Get(btn.gameObject);
                listener.onClick = OnCancel;
            }
            btn = confirmDialoge.GetUINode("ButtonOK");
            if (btn)
            {
                UIEventListener listener = UIEventListener.Get(btn.gameObject);
                listener.onClick = OnOK;

                // The ok_value node is cast to UILabel, so it must be one whenever ButtonOK
                // exists.
                UILabel label = (UILabel)(confirmDialoge.GetUINode("ok_value"));
                label.ResetFont();
                string okString = StringUtil.GetString("confirmDialog.ok");
                label.SetData(okString);
            }
            btn = confirmDialoge.GetUINode("BuyOrUseBtn");
            if (btn)
            {
                UIEventListener listener = UIEventListener.Get(btn.gameObject);
                listener.onClick = OnBuy;
            }

            PushScreen(confirmDialoge, UIScreenIndex.Error);

            Facade.Instance.emitter.Emit<bool>("OnConnecting", false);
            // Runs after PushScreen; only buttons active in the hierarchy at this point are
            // registered, and the enclosing screen's layer is added to their priority.
            RegisterResponseButton();
        }

        protected override void OnLeave()
        {
            // Must run before confirmDialoge is cleared, because UnRegisterResponseButton finds
            // the buttons through it and returns early on null.
            UnRegisterResponseButton();
            confirmDialoge = null;
            RemoveScreen(StateName, UIScreenIndex.Error);
            RemoveScreen("ScreenMask", UIScreenIndex.Error);
        }

        /// <summary>
        /// 取消键点击事件
        /// </summary>
        private void OnCancel(GameObject obj)
        {
            // The state is popped before the callback runs, so a callback sees the dialog already
            // gone when ShouldPop allowed it; with null data the state always pops and no callback
            // runs.
            if (confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.Cancel))
            {
                PopState();
            }
            if (confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
            {
                confirmDialogeData.confirmCallBack(false);
            }
        }

        /// <summary>
        /// 确定键点击事件
        /// </summary>
        private void OnOK(GameObject obj)
        {
            if (confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.OK))
            {
                PopState();
            }
            if (confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
            {
                confirmDialogeData.confirmCallBack(true);
            }
        }

        /// <summary>
        /// 购买键点击事件
        /// </summary>
        private void OnBuy(GameObject obj)
        {
            // Buy reports true to the callback, the same value as OK, so a callback given both
            // buttons cannot tell them apart by this argument.
            if (confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.Buy))
            {
                PopState();
            }
            if (confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
            {
                confirmDialogeData.confirmCallBack(true);
            }
        }

        /// <summary>
        /// 设置对话框内容的通用函数
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="data"></param>
        private void SetConfirmDialogeData(UIScreen screen, ConfirmDialogeData data)
        {
            UILabel desc = (UILabel)(screen.GetUINode("ConfirmDialoge_Desc"));
            desc.ResetFont();
            desc.SetData(data.description);
            Debug.Log("................ :" + data.description);

            // Traced through the three SetActive lines below: OK shows only the OK panel, Cancel
            // only the Cancel panel, Buy the Cancel and Buy panels, None neither, and Both or any
            // other value the OK and Cancel panels.
            bool hasOkButton = true;
            bool hasCancelButton = true;
            bool hasBuyButton = false;
            switch (data.buttonFlag)
            {
                case ConfirmDialogeData.ButtonFlag.None:
                    hasOkButton = false;
                    hasCancelButton = false;
                    break;
                case ConfirmDialogeData.ButtonFlag.OK:
                    hasOkButton = false;
                    break;
                case ConfirmDialogeData.ButtonFlag.Cancel:
                    hasCancelButton = false;
                    break;
                case ConfirmDialogeData.ButtonFlag.Buy:
                    hasBuyButton = true;
                    hasOkButton = true;
                    hasCancelButton = false;
                    break;
                default:
                    break;
            }
            screen.GetUINode("ButtonOKPanel").gameObject.SetActive(hasCancelButton);
            screen.GetUINode("ButtonCancelPanel").gameObject.SetActive(hasOkButton);
            screen.GetUINode("ButtonBuyPanel").gameObject.SetActive(hasBuyButton);
            if (hasBuyButton)
            {
                // The price is written only when the Buy panel is shown.
                screen.GetUINode("ItemPrice").SetData(data.prices.ToString());
            }
        }

        /// <summary>
        /// 设置对话框内容
        /// </summary>
        /// <param name="data"></param>
        public void OnUpdateContent(ConfirmDialogeData data)
        {
            Debug.Log("................ :" + data.description);
            // Null when no dialog is open, such as after OnLeave, so the event then changes
            // nothing.
            if (confirmDialoge != null)
            {
                SetConfirmDialogeData(confirmDialoge, data);
            }
        }

        private void ShowMask(bool show)
        {
            if (show)
            {
                backMaskScreen = CreateScreen("ScreenMask");

                PushScreen(backMaskScreen, UIScreenIndex.Error);
            }
            else
            {
                RemoveScreen("ScreenMask", UIScreenIndex.Error);
            }
        }

        #region 监听Back键的方法

        void UnRegisterResponseButton()
        {
            // Returns early when no dialog screen exists, so nothing is unregistered then.
            if (null == confirmDialoge) return;

            var okbtn = confirmDialoge.GetUINode("ButtonOK");
            var cancelbtn = confirmDialoge.GetUINode("ButtonCancel");
            if (okbtn != null && okbtn.gameObject.activeInHierarchy)
            {
                EscapeResponseManager.UnRegisterResponse(okbtn.gameObject);
            }
            if (cancelbtn != null && cancelbtn.gameObject.activeInHierarchy)
            {
                EscapeResponseManager.UnRegisterResponse(cancelbtn.gameObject);
            }
        }

        void RegisterResponseButton()
        {
            if (null == confirmDialoge) return;
            var okbtn = confirmDialoge.GetUINode("ButtonOK");
            var cancelbtn = confirmDialoge.GetUINode("ButtonCancel");

            if (okbtn != null && okbtn.gameObject.activeInHierarchy)
            {
                EscapeResponseManager.RegisterResponse(okbtn.gameObject, "OnClick");
            }
            if (cancelbtn != null && cancelbtn.gameObject.activeInHierarchy)
            {
                // Cancel is given priority 1 and OK 0; on the same screen both get the same layer
                // added, so Cancel sorts first and Escape clicks Cancel.
                EscapeResponseManager.RegisterResponse(cancelbtn.gameObject, "OnClick", 1);
            }
        }
        #endregion

    }
}
