// Stand-in for the PrivetorLab vendor SDK: payments (PrivetorLab.KPay) and the separate "SODA"
// promotion/rewards SDK (namespace Privetor). Nothing here ever pays or grants anything: no
// purchase completes, no reward is offered (SODAOnReward is never raised), calls are only logged.
using System;
using PrivetorLab.Util;
using UnityEngine;

namespace PrivetorLab.KPay
{
    // A store purchase record; purchaseData is the store's JSON (packageName, orderId, ...).
    public class KPayTransaction
    {
        public string purchaseData;
    }

    // The store's purchase flow. Nothing is ever paid: every purchase ends unpaid, answered with
    // onFailed("unpaid") on a later main-loop frame; onPaid is never called.
    public class KPayMgr
    {
        private static KPayMgr instance;

        public static KPayMgr getInstance()
        {
            if (instance == null)
                instance = new KPayMgr();
            return instance;
        }

        public void Purchase(string productId, Action<KPayTransaction> onPaid, Action<string> onFailed)
        {
            KDebug.Log("KPay purchase {0} (stand-in: never paid)", productId);
            KMainLoop.Post(() =>
            {
                if (onFailed != null)
                    onFailed("unpaid");
            });
        }
    }
}

namespace Privetor
{
    public class PrivetorTransactionData
    {
        public string PackageName;
        public string OrderId;
        public string ProductId;
        public string DeveloperPayload;
        public string PurchaseTime;
        public string PurchaseState;
        public string PurchaseToken;
    }

    public abstract class PrivetorSODA : MonoBehaviour
    {
        private string appName;
        private bool initialised;

        public void SODAConfig(string app, string key, string url, bool logging)
        {
            appName = app;
            KDebug.Log("SODA config app:{0} url:{1} (stand-in: offline)", app, url);
        }

        public void SODAInit()
        {
            initialised = true;
            KDebug.Log("SODA init {0} (stand-in: no promotions, no rewards)", appName);
        }

        // Would show the promotion screen; there is none.
        public void SODAStartGUI()
        {
            KDebug.Log("SODA start GUI (stand-in: nothing to show, initialised:{0})", initialised);
        }

        public void SODALogRevenue(PrivetorTransactionData transaction)
        {
            KDebug.Log("SODA log revenue order:{0} product:{1} (stand-in: logged only)",
                transaction == null ? null : transaction.OrderId,
                transaction == null ? null : transaction.ProductId);
        }

        public void SODAFulfillReward(string transactionId)
        {
            KDebug.Log("SODA fulfil reward {0} (stand-in: logged only)", transactionId);
        }

        public void SODALogin(string uid, string certificate, string lang, string country)
        {
            KDebug.Log("SODA login uid:{0} lang:{1} country:{2} (stand-in)", uid, lang, country);
        }

        // Raised by the real SDK; the stand-in never raises them.
        protected virtual void SODAOnReward(string message)
        {
        }

        protected virtual void SODAOnVisibilityChange(string message)
        {
        }

        protected virtual void SODAOnCertificateExpired(string message)
        {
        }
    }
}
