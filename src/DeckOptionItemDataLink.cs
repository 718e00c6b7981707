using FC.UI;
using UnityEngine;

/// <summary>
/// One saved line-up (a DeckProfileOption) in the save-party list. It shows the name "optionName"
/// (a numbered default when none was given), the totals "optionHp", "optionAtk", "optionCost", the rank
/// "optionRank" and the leader's portrait "optionLeader"; the slot still to buy (isTemp) shows
/// "optionBuy" with its price "optionBuyCost" instead. A tap on the row reports
/// Event_OnClickDeckOptionItem with the row's GameObject; the rename button "optionEdit" reports
/// Event_EditDeckOptionItemName with the link, and the screen then calls OnEditName, which opens the
/// name input "optionInput"; submitting it reports Event_EditDeckOptionItemSubmitName(name, index).
/// "optionHighLight" shows on the selected row. Every node is optional.
/// </summary>
public class DeckOptionItemDataLink : UIDataLink
{
    public const string Event_OnClickDeckOptionItem = "Event_OnClickDeckOptionItem";
    public const string Event_EditDeckOptionItemName = "Event_EditDeckOptionItemName";
    public const string Event_EditDeckOptionItemSubmitName = "Event_EditDeckOptionItemSubmitName";

    private DeckProfileOption option_;
    private bool highLight_;

    public override void OnDataChanged(object data)
    {
        if (node_ == null)
        {
            node_ = GetComponent<UINode>();
        }
        if (node_ == null)
        {
            return;
        }
        option_ = data as DeckProfileOption;
        bool owned = option_ != null && !option_.isTemp;

        UIEventListener row = UIEventListener.Get(gameObject);
        row.parameter = this;
        row.onClick = OnClickRow;

        ShowNode("optionName", option_ != null, DisplayName());
        ShowNode("optionHp", owned, owned ? (object)option_.totalHP : null);
        ShowNode("optionAtk", owned, owned ? (object)option_.totalATK : null);
        ShowNode("optionCost", owned, owned ? (object)option_.totalCost : null);
        ShowNode("optionRank", owned && option_.deck != null, owned ? option_.rank : null);
        ShowNode("optionBuy", option_ != null && option_.isTemp, null);
        ShowNode("optionBuyCost", option_ != null && option_.isTemp, option_ != null ? (object)option_.isTempCost : null);

        UINode leader = node_.GetUINode("optionLeader");
        if (leader != null)
        {
            leader.gameObject.SetActive(owned);
            if (owned)
            {
                UIDataLinkPortrait.Link(leader, dataStoreID_, dataPath_ + ".heroImg");
            }
        }

        UINode edit = node_.GetUINode("optionEdit");
        if (edit != null)
        {
            edit.gameObject.SetActive(owned);
            UIEventListener.Get(edit.gameObject).onClick = OnClickEdit;
        }
        UINode input = node_.GetUINode("optionInput");
        if (input != null)
        {
            UIEventListener.Get(input.gameObject).onSubmit = OnSubmitName;
            if (!owned)
            {
                input.gameObject.SetActive(false);
            }
        }
        ShowHighLight(highLight_);
    }

    /// <summary>The row's place in the option list (the index of its path "options[i]"), or -1.</summary>
    public int GetIndex()
    {
        string path = dataPath_ ?? string.Empty;
        int open = path.LastIndexOf('[');
        int index;
        if (open < 0 || !path.EndsWith("]") || !int.TryParse(path.Substring(open + 1, path.Length - open - 2), out index))
        {
            return -1;
        }
        return index;
    }

    /// <summary>Marks the row as the selected line-up.</summary>
    public void ShowHighLight(bool show)
    {
        highLight_ = show;
        ShowNodeHighLight(show, "optionHighLight");
    }

    /// <summary>Opens the name input with the current name and gives it the keyboard.</summary>
    public void OnEditName()
    {
        UINode node = node_ != null ? node_ : GetComponent<UINode>();
        UINode inputNode = node != null ? node.GetUINode("optionInput") : null;
        if (inputNode == null || option_ == null || option_.isTemp)
        {
            return;
        }
        inputNode.gameObject.SetActive(true);
        UIInput input = inputNode.GetComponent<UIInput>();
        if (input != null)
        {
            input.value = option_.name ?? string.Empty;
            UICamera.selectedObject = input.gameObject;
        }
    }

    private void OnClickRow(GameObject go)
    {
        actions.Emit<GameObject>(Event_OnClickDeckOptionItem, go);
    }

    private void OnClickEdit(GameObject go)
    {
        actions.Emit<DeckOptionItemDataLink>(Event_EditDeckOptionItemName, this);
    }

    private void OnSubmitName(GameObject go)
    {
        UIInput input = go.GetComponent<UIInput>();
        string text = input != null ? input.value.Trim() : string.Empty;
        go.SetActive(false);
        if (UICamera.selectedObject == go)
        {
            UICamera.selectedObject = null;
        }
        if (text.Length > 0)
        {
            actions.Emit<string, int>(Event_EditDeckOptionItemSubmitName, text, GetIndex());
        }
    }

    /// <summary>The name shown: the one given, else "deck.option.name" with the slot number.</summary>
    private string DisplayName()
    {
        if (option_ == null)
        {
            return string.Empty;
        }
        if (!string.IsNullOrEmpty(option_.name))
        {
            return option_.name;
        }
        return StringUtil.GetString("deck.option.name", GetIndex() + 1);
    }
}
