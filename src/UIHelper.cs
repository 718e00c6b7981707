/*
 * Null-tolerant helpers for common UI node tasks: visibility, data, label color and click
 * handlers. The OTA helpers start a coroutine that loads a prefab through the "default" CoreOTA
 * instance into a Node holder, assign it to a reference or list node, and re-sync any data link on
 * that node.
 */
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.DS;
using FC.Net;
using FC.UI;
using RENNOTO;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// UI辅助类，对ui通用操作的 简单封装
/// 方便策划人员在inspector的data script中使用
/// </summary>
public static class UIHelper
{
    public static void Visiable(UINode node, bool bVisiable)
    {
        if (null == node)
            return;

        node.gameObject.SetActive(bVisiable);
    }

    public static bool IsVisiable(UINode node)
    {
        if (null == node)
            return false;

        return node.gameObject.activeSelf;
    }

    public static void SetData(UINode node, object data)
    {
        if (null == node)
            return;

        node.SetData(data);
    }

    public static void SetLabelColor(UINode node, string name)
    {
        var labelObj = node as UILabel;
        // A non-label node or a label with no setting is ignored.
        if(null == labelObj || null == labelObj.setting)
            return;

        FC.UI.UISetting.UIColor color = labelObj.setting.GetUIColor(name);
        // An unknown color name leaves the label color as it is.
        if (color != null)
        {
            labelObj.color = color.color;

        }
    }

    public static void SetClick(UINode node, UIEventListener.VoidDelegate click)
    {
        if (null == node)
            return;

        var lnr = UIEventListener.Get(node.gameObject);
        lnr.onClick = click;
    }
  

  
  

    public static void SetOTAPrefab(UIReference node, string path)
    {
        Coroutines.Run(SetOTAPrefabAsync(node, path));
    }

    public static IEnumerator SetOTAPrefabAsync(UIReference node,string path)
    {
        if (node == null)
            yield break;
        Node<UINode> n = new Node<UINode>();

        yield return Coroutines.Run(CoreOTA.GetInstance("default").Load<UINode>(path, string.Empty, n));

        // The node is checked again after the load, since the load spans frames and the node may
        // be gone by then; a failed load leaves the old prefab.
        if (n.data != null && node != null)
        {
            node.RefPrefab = n.data;

            //patch uilocalize for preview
            var link = node.GetComponent<UIDataLink>();
            // Sync re-applies bound data to the newly set prefab.
            if (link != null) link.Sync();
        }
    }
    public static void SetOTAPrefab(UIListBase node, string path)
    {
        Coroutines.Run(SetOTAPrefabAsync(node, path));
    }

    public static IEnumerator SetOTAPrefabAsync(UIListBase node, string path)
    {
        if (node == null)
            yield break;
        Node<UINode> n = new Node<UINode>();

        yield return Coroutines.Run(CoreOTA.GetInstance("default").Load<UINode>(path, string.Empty, n));
        if (n.data != null && node != null)
        {
            node.itemPrefab = n.data;


            //patch uilocalize for preview
            var link = node.GetComponent<UIDataLink>();
            if (link != null) link.Sync();
        }
    }

    public static string GetCityEventOTAPath(int id)
    {
        // For example, id 12 gives "ArtOTA/Item/12".
        return "ArtOTA/Item/" + id.ToString();
    }
}
