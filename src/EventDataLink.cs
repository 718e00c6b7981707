/*
 * Shows event-center items as a sideways-scrolling carousel. Init caches the root, the item parent
 * and a hidden template, whose width sets the spacing. OnDataChanged destroys earlier clones, then
 * makes one clone per item at x = width times index, sets its name and loads its icon. While the
 * link is enabled, MovePanel slides the parent one width left every five seconds. When the slide
 * finishes, the parent resets and the first item moves to the end.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using FC.UI;

public class EventDataLink : UIDataLink
{
    public const string EventCenterDataStore = "EventCenterDataStore";
    public const string EventCenterOTAPath = "ArtOTA/EventCenter/";


    private UINode m_rootNode;
    private UINode m_parentNode;
    private UINode m_cloneNode;

    private float m_fWidth;
    private UITweenPosition m_TweenPos;

    /// <summary>
    /// Items in display order, leftmost first; MovePanel rotates this list.
    /// </summary>
    private List<UINode> m_lstNode = new List<UINode>();

    public static EventDataLink Link(UINode go, string dsID, string path)
    {
        var dataLink = go.GetComponent<EventDataLink>();
        if (dataLink == null)
        {
            dataLink = go.gameObject.AddComponent<EventDataLink>();
        }
        dataLink.dataStoreID = dsID;
        dataLink.dataPath = path;
        // Init runs before Sync because OnDataChanged relies on the cached nodes.
        dataLink.Init(go);
        dataLink.Sync();
        return dataLink;
    }


    public override void OnDataChanged(object data)
    {
        // Clearing first keeps repeated data changes from stacking clones.
        ClearNode();

        var vo = data as EventCenterVO;
        if (vo != null && vo.EventItems != null && vo.EventItems.Count > 0)
        {
            m_rootNode.gameObject.SetActive(true);
            // Undoes any offset left by a tween, so the first item starts at the origin.
            m_parentNode.position = Vector2.zero;
            for (int i = 0; i < vo.EventItems.Count; i++)
            {
                var info = vo.EventItems[i];
                var node = UnityEngine.Object.Instantiate(m_cloneNode) as UINode;
                node.gameObject.SetActive(true);
                m_lstNode.Add(node);
                node.parent = m_parentNode;
                node.gameObject.transform.parent = m_parentNode.gameObject.transform;
                // For example, with a width of 200, item 2 sits at x = 400.
                node.position = new Vector2(m_fWidth * i, 0);
                node.unifiedPosition = Vector2.zero;

                var name = node.GetUINode("Event_Name");
                name.SetData(info.name);
                var pic = node.GetUINode("Event_Icon");
                // The icon path is the OTA folder plus img1.
                var path = EventCenterOTAPath + info.img1;
                GameStateMiniGame.LoadImage(path, pic);
            }

            // With one item there is nothing to rotate, so a null tween makes MovePanel do
            // nothing.
            if (vo.EventItems.Count > 1)
            {
                m_TweenPos = m_parentNode.GetComponent<UITweenPosition>();
            }
            else
            {
                m_TweenPos = null;
            }
        }
        else
        {
            m_rootNode.gameObject.SetActive(false);
        }
    }

    private void ClearNode()
    {
        if (m_lstNode==null)
        {
            return;
        }

        foreach (var node in m_lstNode)
        {
            if (null==node)
            {
                continue;
            }

            UnityEngine.Object.DestroyImmediate(node.gameObject);
        }
        m_lstNode.Clear();
    }

    public void Init(UINode go)
    {
        m_rootNode = go;
        m_parentNode = go.GetUINode("item_parent");
        m_cloneNode = go.GetUINode("eventItem");
        // The template stays hidden; each clone is activated on its own.
        m_cloneNode.gameObject.SetActive(false);
        m_fWidth = m_cloneNode.size.x;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The first slide comes after one second, then every five; each slide lasts 1.5 seconds,
        // inside that interval.
        InvokeRepeating("MovePanel", 1.0f, 5.0f);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        CancelInvoke("MovePanel");
    }

    private void MovePanel()
    {
        if (null != m_TweenPos)
        {
            m_TweenPos.from = new Vector4(m_parentNode.position.x, m_parentNode.position.y, 0, 0);
            // The target is one item width to the left of the current position.
            m_TweenPos.to = new Vector4(m_parentNode.position.x - m_fWidth, m_parentNode.position.y, 0, 0);

            m_TweenPos.ResetToBeginning();
            m_TweenPos.duration = 1.5f;
            m_TweenPos.PlayForward();
            // After the slide the parent returns to zero and every node from index 1 shifts left
            // one width, so the screen looks unchanged. The first node takes the last node's old
            // position and moves to the end of the list. For example, A, B, C at 0, 200, 400
            // become B at 0, C at 200, A at 400.
            m_TweenPos.finishedFunction = () =>
            {
                Vector2 moveWidth = Vector2.zero;
                m_parentNode.position = Vector2.zero;
                for (int i = 1; i < m_lstNode.Count; i++)
                {
                    var node = m_lstNode[i];
                    moveWidth = node.position;
                    node.position = new Vector2(node.position.x - m_fWidth, node.position.y);
                }

                var firstNode = m_lstNode[0];
                firstNode.position = moveWidth;
                m_lstNode.RemoveAt(0);
                m_lstNode.Add(firstNode);
            };
        }
    }

}
