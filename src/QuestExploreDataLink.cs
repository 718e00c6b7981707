/*
 * Binds one JSON row from a data store to an exploration panel: a progress bar with its percent
 * label and a localized level name. Link finds or adds the component on the node, caches the child
 * widgets, sets the store id and path, and only then calls Sync, so the widgets exist before the
 * first OnDataChanged call reads them.
 */
using System.Text;
using FC.DS;
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class QuestExploreDataLink : UIDataLink
{
    private UIProgressBar mProgress;
    private UILabel mProgressLabel;
    private UILabel mLevelName;

    private string mNextLevel;
    public override void OnDataChanged(object data)
    {
        JObject row = data as JObject;
        if (row == null)
        {
            return;
        }

        // Progress is a whole percent, so 40 reads "40%"; the bar takes it as a 0..1 fraction.
        int progress = row.Value<int>("progress");
        mNextLevel = row.Value<string>("nextId");
        mProgress.SetProgress(progress / 100f);
        mProgressLabel.text = progress + "%";
        // The localization key is the row id appended to a fixed prefix, so id "3" looks up
        // "quest.map.name.3".
        mLevelName.text = StringUtil.GetString("quest.map.name." + row.Value<string>("id"), string.Empty);
    }

    public static QuestExploreDataLink Link(UINode go, string dsID, string path)
    {
        QuestExploreDataLink link = go.GetComponent<QuestExploreDataLink>();
        if (link == null)
        {
            link = go.gameObject.AddComponent<QuestExploreDataLink>();
        }
        
        link.mProgress = go.GetUINode("ql_exploer_progress") as UIProgressBar;
        // The percent label is looked up under the progress bar node, not under the panel root.
        link.mProgressLabel = link.mProgress.GetUINode("ql_exploer_progtext") as UILabel;
        link.mLevelName = go.GetUINode("qe_level_name") as UILabel;

        link.dataStoreID = dsID;
        link.dataPath = path;
        link.Sync();
        return link;
    }
}
