using UnityEngine;
using FC.UI;

/// <summary>
/// A UI node that shows a 3-D effect: while the node is shown it hosts the effect loaded from
/// effectPath ("Art/Effect/" + the node's id when none is given; FC.Assets hands out a new
/// placeholder object for each load); hiding the node takes the effect away, so showing it
/// again plays the effect anew.
/// </summary>
public class UI3DEffectLoader : UIVehicle
{
    public const string DefaultEffectFolder = "Art/Effect/";

    /// <summary>The art path of the effect.</summary>
    public string effectPath;

    private void OnEnable()
    {
        if (instance != null)
        {
            return;
        }
        string path = string.IsNullOrEmpty(effectPath) ? DefaultEffectFolder + gameObject.name : effectPath;
        GameObject effect = FC.Assets.Load(path) as GameObject;
        if (effect == null)
        {
            return;
        }
        effect.SetActive(true);
        instance = effect;
    }

    private void OnDisable()
    {
        GameObject effect = instance;
        if (effect != null)
        {
            instance = null;
            Object.Destroy(effect);
        }
    }
}
