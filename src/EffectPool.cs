/*
 * Recycles visual-effect objects by name with a per-instance life in seconds. An instance is free
 * when inactive: GetEffect returns the first free one for a name, and AddEffect registers a new
 * one. Update subtracts frame time only from active instances and hides each one whose life falls
 * below 0, while ReleaseEffect hides active instances with a given tag early. Instances are never
 * removed, so a name's list grows to the peak number shown at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectPool
{
    private class EffectInfo
    {
        public float life_;
        public GameObject effect_;
        public string tag_;

        public EffectInfo(GameObject effect,float life,string tag)
        {
            effect_ = effect;
            life_ = life;
            tag_ = tag;
        }
    }

    private Dictionary<string,List<EffectInfo>> objects_ = new Dictionary<string, List<EffectInfo>>();

    public EffectPool()
    {
    }

    /// <summary>
    /// Returns the first inactive instance with its life reset, or null; the caller must activate
    /// it.
    /// </summary>
    public GameObject GetEffect(string name,float life = 1f)
    {
        List<EffectInfo> list = null;
        if( objects_.TryGetValue(name,out list) )
        {
            foreach(EffectInfo info in list)
            {
                if( !info.effect_.activeSelf )
                {
                    info.life_ = life;

                    return info.effect_;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Registers an instance created by the caller; the list for a new name is made on first use.
    /// </summary>
    public void AddEffect(string name, GameObject effect,float life = 1f,string tag = "")
    {
        List<EffectInfo> list = null;
        if( objects_.TryGetValue(name,out list) )
        {
            list.Add(new EffectInfo(effect,life,tag));
        }
        else
        {
            list = new List<EffectInfo>();
            list.Add(new EffectInfo(effect,life,tag));
            objects_.Add(name,list);
        }
    }

    /// <summary>
    /// Scans every name and hides only active instances whose tag matches exactly.
    /// </summary>
    public void ReleaseEffect(string tag)
    {
        foreach(KeyValuePair<string,List<EffectInfo>> pair in objects_)
        {
            foreach(EffectInfo info in pair.Value)
            {
                if( info.effect_.activeSelf && info.tag_==tag )
                {
                    info.effect_.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Example: life 1.5 with three 0.5 s steps reaches exactly 0, which is not below 0, so the
    /// effect is hidden on the fourth step.
    /// </summary>
    public void Update(float delta)
    {
        foreach(KeyValuePair<string,List<EffectInfo>> pair in objects_)
        {
            foreach(EffectInfo info in pair.Value)
            {
                if( info.effect_.activeSelf )
                {
                    info.life_ -= delta;
                    if( info.life_<0 )
                    {
                        info.effect_.SetActive(false);
                    }
                }
            }
        }
    }
}
