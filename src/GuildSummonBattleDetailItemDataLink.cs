/*
 * Fills one row of the guild boss damage ranking from a JSON entry: rank, dealt, damage, attack
 * count and name, each set only when its label exists. It also binds the row's card icon to the
 * same store path. A null entry hides the row. Link attaches the component or reuses an existing
 * one, sets its store id and path, clears its actions, and then calls Sync.
 */
using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GuildSummonBattleDetailItemDataLink : UIDataLink
{
  public GuildSummonBattleDetailItemDataLink()
  {
  }

  public override void OnDataChanged(object dataChanged)
  {
    JObject data = dataChanged as JObject;
    UINode thisNode = this.GetComponent<UINode>();
    if (thisNode == null)
    {
      return;
    }

    UILabel index = thisNode.GetUINode("Index") as UILabel;
    UILabel point = thisNode.GetUINode("Point") as UILabel;
    UILabel damage = thisNode.GetUINode("Damage") as UILabel;
    UILabel attackNum = thisNode.GetUINode("AttackNum") as UILabel;
    UILabel name = thisNode.GetUINode("Name") as UILabel;
    UIReference cardIcon = thisNode.GetUINode("CardIcon") as UIReference;

    if (data != null)
    {
      if (index != null)
      {
        index.SetData(data.Value<int>("rank"));
      }
      if (point != null)
      {
        point.SetData(data.Value<int>("dealt"));
      }
      if (damage != null)
      {
        damage.SetData(data.Value<int>("damage"));
      }
      if (attackNum != null)
      {
        attackNum.SetData(data.Value<int>("attackCount"));
      }
      if (name != null)
      {
        name.SetData(data.Value<string>("name"));
      }

      // When the entry has a "leader" field, cardId is overwritten with leader whenever cardId is
      // not a JSON object, including when it is a plain number. This runs before the picture link
      // binds to the same entry.
      if (data.Property("leader") != null)
      {
        JObject cardIdObj = data["cardId"] as JObject;
        if (cardIdObj == null)
        {
          data["cardId"] = data.Value<int>("leader");
        }
      }

      UIDataLinkPicture.Link(cardIcon.refObject, this.dataStoreID, this.dataPath);

      thisNode.gameObject.SetActive(true);
    }
    else
    {
      thisNode.gameObject.SetActive(false);
    }
  }

  public static GuildSummonBattleDetailItemDataLink Link(UINode go, string dsID, string path)
  {
    GuildSummonBattleDetailItemDataLink dataLink = go.GetComponent<GuildSummonBattleDetailItemDataLink>();
    if (dataLink == null)
    {
      dataLink = go.gameObject.AddComponent<GuildSummonBattleDetailItemDataLink>();
    }

    dataLink.dataStoreID = dsID;
    dataLink.dataPath = path;
    
    // Clearing the actions keeps handlers from an earlier binding off the reused component.
    dataLink.actions.Clear();
    dataLink.Sync();
    return dataLink;
  }
}
