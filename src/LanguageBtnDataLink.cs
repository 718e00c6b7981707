using FC.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// One button of the language picker, bound to an entry {id, desp} of config/Language. It shows
/// desp on its label "langName" (on the button itself when it has no such label) and is checked
/// (UIButtonSliced) while its language is the picked one, which is the app language when the
/// picker opens. A touch picks its language with GameStateLanguage.SelectLanguage, which tells
/// every button through GameStateLanguage.SelecfFunc, so the others uncheck.
/// </summary>
public class LanguageBtnDataLink : UIDataLink
{
    private string langId_;

    public override void OnDataChanged(object data)
    {
        JObject lang = data as JObject;
        if (lang == null)
        {
            langId_ = null;
            return;
        }
        langId_ = lang.Value<string>("id");

        UINode node = GetComponent<UINode>();
        if (node == null)
        {
            return;
        }
        UINode label = node.GetUINode("langName");
        if (label == null)
        {
            label = node;
        }
        label.SetData(lang.Value<string>("desp"));

        UIEventListener.Get(node.gameObject).onClick = OnClick;

        // The picker clears SelecfFunc each time it opens, so the button hooks itself on again;
        // taking it off first keeps one hook per button.
        GameStateLanguage.SelecfFunc -= ShowSelected;
        GameStateLanguage.SelecfFunc += ShowSelected;
        ShowSelected(AppMgr.GetAppLang());
    }

    protected override void OnDestroy()
    {
        GameStateLanguage.SelecfFunc -= ShowSelected;
        base.OnDestroy();
    }

    private void ShowSelected(string id)
    {
        UIButtonSliced button = GetComponent<UINode>() as UIButtonSliced;
        if (button != null)
        {
            button.SetChecked(!string.IsNullOrEmpty(langId_) && langId_ == id);
        }
    }

    private void OnClick(GameObject obj)
    {
        if (string.IsNullOrEmpty(langId_))
        {
            return;
        }
        GameStateLanguage.SelectLanguage(langId_);
    }
}
