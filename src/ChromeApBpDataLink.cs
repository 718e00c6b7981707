/*
 * Binds a data-store entry to a UI node that holds AP and BP widgets, and drives each pair of
 * widgets through an ABP component. Link reuses or adds the component, stores the store id, path
 * and countdown flag, then calls Sync. OnDataChanged finds the child widgets by name and attaches
 * or reuses an ABP on each bar. It wires the widgets first, then passes the parsed numbers.
 */
using UnityEngine;
using FC.UI;
using Newtonsoft.Json.Linq;

public class ChromeApBpDataLink : UIDataLink
{
    private ABP apComponent;
    private ABP bpComponent;
	/// <summary>
	/// Passed to each ABP's InitUI to enable the label and countdown switching.
	/// </summary>
	public bool showCountDown = false;

    public static ChromeApBpDataLink Link(UINode go, string dsID, string path, bool showCountDownLabel)
    {
        ChromeApBpDataLink dataLink = go.GetComponent<ChromeApBpDataLink>();
        if (dataLink == null)
        {
            dataLink = go.gameObject.AddComponent<ChromeApBpDataLink>();
        }

        dataLink.dataStoreID = dsID;
        dataLink.dataPath = path;
        // Set before Sync, because OnDataChanged reads it when it wires each ABP.
        dataLink.showCountDown = showCountDownLabel;
        dataLink.Sync();
		return dataLink;
    }
	
	public override void OnDataChanged(object data)
    {
        // When data is not a JObject the widgets are still wired but InitData is skipped, so each
        // ABP keeps its earlier numbers.
        JObject datalistO = data as JObject;

        UINode rootNode = GetComponent<UINode>();

        UILabel apValue = rootNode.GetUINode("ApValue") as UILabel;
        UILabel bpValue = rootNode.GetUINode("BpValue") as UILabel;
        
        UIProgressBar apBar = rootNode.GetUINode("ApBar") as UIProgressBar;
        UIProgressBar bpBar = rootNode.GetUINode("BpBar") as UIProgressBar;

        UITimer apCountDown = rootNode.GetUINode("ApCountDownValue") as UITimer;
        UITimer bpCountDown = rootNode.GetUINode("BpCountDownValue") as UITimer;

        // Without a bar, the AP label and timer are left untouched. The AP and BP blocks run
        // independently.
        if (apBar != null)
        {
            apComponent = apBar.GetComponent<ABP>();
            if (apComponent == null)
            {
                apComponent = apBar.gameObject.AddComponent<ABP>();
            }
            // Called before InitData because InitData redraws through these widgets at once.
            apComponent.InitUI(apValue, apCountDown, apBar, this.showCountDown);

            if (datalistO != null)
            {
                // Missing or unparsable fields become 0; a zero recover speed then adds no points in
                // ABP.
                int curAP = FC.Util.ParseInt(datalistO["curAP"], 0);
                int maxAP = FC.Util.ParseInt(datalistO["maxAP"], 0);
                // Becomes ABP's recoverTime, the point that elapsed time is measured from against
                // FC.Time.Now.
                int apTime = FC.Util.ParseInt(datalistO["aptime"], 0);
                int apSpeed = FC.Util.ParseInt(datalistO["recoverAPSpeed"], 0);

                apComponent.InitData(curAP, maxAP, apTime, apSpeed);
            }
        }

        if (bpBar != null)
        {
            bpComponent = bpBar.GetComponent<ABP>();
            if (bpComponent == null)
            {
                bpComponent = bpBar.gameObject.AddComponent<ABP>();
            }
            bpComponent.InitUI(bpValue, bpCountDown, bpBar, this.showCountDown);

            if (datalistO != null)
            {
                // Mirrors the AP block using the BP keys.
                int curBP = FC.Util.ParseInt(datalistO["curBP"], 0);
                int maxBP = FC.Util.ParseInt(datalistO["maxBP"], 0);
                int bpTime = FC.Util.ParseInt(datalistO["bptime"], 0);
                int bpSpeed = FC.Util.ParseInt(datalistO["recoverBPSpeed"], 0);

                bpComponent.InitData(curBP, maxBP, bpTime, bpSpeed);
            }
        }
    }

}
