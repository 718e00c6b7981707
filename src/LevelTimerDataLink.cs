/*
 * Calls ApplyUpdate on the assigned QuestInfoPanelDataLink every fifth frame once parent is set.
 */
using UnityEngine;
using FC;
using FC.UI;

public class LevelTimerDataLink : MonoBehaviour {

    private QuestInfoPanelDataLink mLink;
    public QuestInfoPanelDataLink parent {
        set { mLink = value;}
    }
    private int mCount;
    void Update () {
        mCount++;
        if (mCount % 5 == 0 && mLink != null) {
            mLink.ApplyUpdate();
        }
    }
}
