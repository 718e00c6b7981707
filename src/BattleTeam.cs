/*
 * Builds and animates one side's battle squad from a JSON record: it spawns a figure per card,
 * places the team on a ring around the scene centre, and replays skill, attack, buff and death
 * events as coroutines on the "Combat" tag. OnDataChanged builds the figures once, and
 * UpdatePosition and ChangeIndex place the team using the same GetTeamRot angles. Effects edit
 * data_ in place: HP, ATK, buff and combo entries are rewritten and announced with EventRefresh.
 * PlayDieOrRevive compares the resulting HP with the last value it saw. Visual effects come from
 * BattleController.effectSet and are recycled through a per-team EffectPool that Update ages every
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FC;
using FC.UI;
using Newtonsoft.Json.Linq;

public class BattleTeam : UIDataLink
{
    public const float degreePerUnit = 22.5f;

    public const float attackTime = 0.7f;
    public const float shakeTime = 0.5f;
    private const string PropertyHP = "HP";
    private const string PropertyMaxHP = "maxHP";
    private const string PropertyATK = "ATK";
    private const string PropertyMaxATK = "maxATK";


    /// <summary>
    /// Angle between the centre slot and the side slots, blended by screen aspect: 140 degrees at
    /// 4:3 and 120 at 16:9. Mathf.Lerp clamps the blend, so narrower or wider screens keep those
    /// end values. At an aspect of about 1.556 the blend is (1.556-1.333)/(1.778-1.333)=0.5, giving
    /// 130.
    /// </summary>
    public static float degreePerTeam
    {
        get
        {
            float ratio = (float)Screen.width/(float)Screen.height;
            return Mathf.Lerp(140,120,(ratio-4.0f/3.0f)/(16.0f/9.0f-4.0f/3.0f));
        }
    }

    /// <summary>
    /// Extra rotation toward one side on narrower screens, using the same blend as degreePerTeam:
    /// 15 degrees at 4:3, 0 at 16:9, 7.5 halfway.
    /// </summary>
    public static float degreeOffset
    {
        get
        {
            float ratio = (float)Screen.width/(float)Screen.height;
            return Mathf.Lerp(15,0,(ratio-4.0f/3.0f)/(16.0f/9.0f-4.0f/3.0f));
        }
    }

    /// <summary>
    /// index_ is the slot assigned by Link and kept for RestoreIndex; currIndex_ is the slot the
    /// team is drawn in now, which ChangeIndex moves away from index_.
    /// </summary>
    public int index_ = -1;
    public int currIndex_ = -1;
    private float radius_ = 2.5f;
    private float direction_ = 1f;
    private Camera camera_;

    private List<BattleFigure> members_ = new List<BattleFigure>();
    private JObject data_;

    private EffectPool effectPool_ = new EffectPool();

    public bool isBoss = false;

    public Camera camera{ get{return camera_;} set{camera_ = value;} }

    private const float fomationTime = 0.5f;

    /// <summary>
    /// Starts at 1 rather than 0, so a team whose HP is already 0 at the first PlayDieOrRevive
    /// still runs its fade-out and death step.
    /// </summary>
    private int oldHP = 1;

    /// <summary>
    /// Parent of every member figure; PlayShake moves only this object, so resetting it to zero
    /// returns the whole team to its formation.
    /// </summary>
    public GameObject offsetObj;

    /// <summary>
    /// Every call replaces data_, but figures are created only while members_ is empty, so later
    /// data changes reuse the existing figures and their data paths.
    /// </summary>
    public override void OnDataChanged (object data)
    {
        data_ = data as JObject;
        JArray members = data_.Value<JArray>("cards");
        if( members_.Count==0 )
        {
            if(offsetObj==null){
                offsetObj = new GameObject("offset");
                Util.Parent(gameObject,offsetObj);
            }
            for( int i=0; i<members.Count; ++i)
            {
                JObject member = members[i] as JObject;
                if( member==null )
                    continue;

                GameObject obj = new GameObject("member"+i);
                Util.Parent(offsetObj,obj);
                string path = dataPath_+string.Format(".cards[{0}]",i);
                // Each figure is bound to its own cards[i] path in the same data store; a negative
                // direction_ passes true as the last flag, so right-hand teams are built mirrored.
                BattleFigure figure = BattleFigure.Link(obj,dataStoreID_,path,camera_,1.4f,1.5f,true,direction_<0);
                members_.Add( figure );

                // Smoothing grows with the card index (0, 0.1, 0.2, ...), so members follow
                // offsetObj at different rates; the component stays off until OpenChaseEffect
                // enables it during a shake.
                PositionChase pc = obj.AddComponent<PositionChase>();
                pc.enabled = false;
                pc.smooth = 0.1f * i;
                pc.target = offsetObj;
            }
            UpdatePosition();
            // The first card is kept so this team, when attacking, can pick its trigger and hit
            // VFX from that card's data.
            leader = data_.SelectToken("cards[0]") as JObject;
        }
    }

    public JObject leader;
    /// <summary>
    /// -1 means no slot swap is animating; ChangeIndex sets it to the target slot and refuses new
    /// swaps until it is reset.
    /// </summary>
    public int animIndex = -1;
    /// <summary>
    /// Local member positions indexed by a running row count, not by member index; z is mirrored by
    /// direction_ when applied.
    /// </summary>
    private Vector3[] formation = new Vector3[]{
        new Vector3(0.6f,0f,0.6f),
        new Vector3(0.6f,0f,-0.6f),
        new Vector3(-0.6f,0f,0.2f),
        new Vector3(-0.6f,0f,-1f)
    };

    /// <summary>
    /// Slot 1 rotates by -dir*degreePerTeam + dir*degreeOffset and slot 2 by +dir*degreePerTeam +
    /// dir*degreeOffset about the up axis; any other index stays at angle 0. At 16:9 with dir 1
    /// these are -120 and +120 degrees.
    /// </summary>
    private Quaternion GetTeamRot(int index)
    {
        if( index==1 )
        {
            return Quaternion.AngleAxis(-direction_*degreePerTeam+direction_*degreeOffset, Vector3.up);
        }
        else if( index==2 )
        {
            return Quaternion.AngleAxis(direction_*degreePerTeam+direction_*degreeOffset, Vector3.up);
        }
        else
        {
            return Quaternion.identity;
        }
    }

    /// <summary>
    /// Snaps the team to index_ and resets currIndex_, so any slot swap done by ChangeIndex is
    /// discarded. The team sits at radius_ along the rotated x axis.
    /// </summary>
    public void UpdatePosition()
    {
        currIndex_ = index_;
        Vector3 origin = Vector3.right*radius_;

        Quaternion rot = GetTeamRot(index_);
        gameObject.transform.localPosition = rot*origin;
        gameObject.transform.localRotation = Quaternion.identity;

        // Each card takes cellCount formation rows; with counts 1,2,1 the members land on rows 0,
        // 1 and 3. Every card needs a numeric cellCount, and the counts before the last member
        // must add up to at most 3, or formation is indexed past its four entries.
        int row = 0;
        for( int i=0; i<members_.Count; ++i )
        {
            JToken tk = data_.SelectToken("cards["+i+"].cellCount");
            int cellCount = (int)tk;

            Vector3 forward = formation[row];
            forward.z *= direction_;
            members_[i].gameObject.transform.localPosition = forward;
            members_[i].gameObject.transform.localRotation = Quaternion.identity;

            row += cellCount;
        }
    }

    /// <summary>
    /// Waits one frame, then acts only for skills that carry triggerSkillId: it raises
    /// EventCastSkill with true, waits 1.3 s, raises it again with false, then pauses 0.5 s before
    /// returning.
    /// </summary>
    public IEnumerator CastSkill(JObject skill)
    {
        yield return null;

        if( skill["triggerSkillId"]!=null )
        {
            actions.Emit<JObject,bool>("EventCastSkill",skill,true);
            yield return new WaitForSeconds(1.3f);
            actions.Emit<JObject,bool>("EventCastSkill",skill,false);

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Applies one effect to this team (the target). It first runs the effect-specific step, then
    /// shows the skill VFX, then checks for death or revival. The HP case goes through
    /// ChangeProperty with its default hit shake; revive and avoidHurt do nothing here.
    /// </summary>
    public IEnumerator PlayEffect(JObject effect,BattleTeam attacker)
    {
        FC.Debug.Log("+++++++++++++++++++++++++++Play Skill++++++++++++++++++++++++"+effect.ToString());

        string effectType = effect["effectType"].ToString();
        switch(effectType)
        {
        case "normalAttack":
            {
                int damage = effect.Value<int>("effectNum");
                yield return Coroutines.Run(PlayNormalAttack(attacker,damage),"Combat");
            }
            break;
        case PropertyHP:
            {
                int deltHP = effect.Value<int>("effectNum");
                ChangeProperty(PropertyHP,deltHP);
            }
            break;
        case "addBuff":
            {
                yield return Coroutines.Run(AddBuff(effect["buff"] as JObject),"Combat");
            }
            break;
        case "removeBuff":
            {
                yield return Coroutines.Run(DelBuff(effect["buff"] as JObject),"Combat");
            }
            break;
        case "triggerBuff":
            {
                yield return Coroutines.Run(TriggerBuff(effect["buff"] as JObject),"Combat");
            }
            break;
        case "revive":
            break;
        case "avoidHurt":
            break;
        default:
            break;
        }

        // Every effect needs an effectId; the VFX is drawn 3 units up and the method waits 1 s
        // only when a matching skill effect exists.
        var se = GDSUtil.getSkillEffect(effect["effectId"].ToString());
        if(se!=null){
            ShowEffect(se.VFX,1.5f,3f);
            yield return new WaitForSeconds(1f);
        } else {
            FC.Debug.LogError("Con not find Skill Effect "+effect["effectId"].ToString());
        }


        // Runs after every effect type, so HP reaching or leaving 0 by any path triggers the fade
        // and the alive flags.
        yield return Coroutines.Run(PlayDieOrRevive(),"Combat");
    }

    /// <summary>
    /// Called on the target team with the attacking team. The attacker shows its trigger VFX and
    /// lunges toward the target. After 0.4 s the target shows the hit VFX, loses HP and shakes,
    /// then a 1 s pause closes the attack.
    /// </summary>
    public IEnumerator PlayNormalAttack(BattleTeam attacker,int damage)
    {
        if( attacker.isBoss )
        {
            SoundHelper.PlaySFX("SFX/Boss/Attack");
        }

        string startEffect = "ATK_trigger";
        string hitEffect = "BladeATK";

        // Defaults are replaced only by non-empty VFX names from the attacker's leader card.
        if(attacker.leader!=null && attacker.leader["id"]!=null){
            var c = GDSUtil.GetGdsCard(attacker.leader["id"]);
            if(c!=null){
                if(!string.IsNullOrEmpty(c.TriggerVFX)){
                    startEffect = c.TriggerVFX;
                }
                if(!string.IsNullOrEmpty(c.VFX)){
                    hitEffect = c.VFX;
                }
            }

        }

        attacker.ShowEffect(startEffect,1.5f,0.1f);
        yield return new WaitForSeconds(0.2f);

        // Target position expressed in the attacker's parent space, so the attacker's offsetObj is
        // pushed toward the target by the NormalAttack curve.
        Vector3 offset = attacker.transform.parent.worldToLocalMatrix.MultiplyPoint(this.transform.position);
        // The lunge is started but not awaited; it runs alongside the 0.4 s wait and the hit that
        // follows.
        var t = Coroutines.Run(attacker.PlayShake("NormalAttack", offset), "Combat");

        yield return new WaitForSeconds(0.4f);

        ShowEffect(hitEffect,1.5f,1.5f);

        SoundHelper.PlaySFX("SFX/Battle/Attack");
        // playHit is false because PlayHit is awaited explicitly on the next line; with the
        // default, ChangeProperty would start a second shake.
        ChangeProperty(PropertyHP,-damage,false);
        yield return Coroutines.Run(PlayHit(),"Combat");

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Recoil shake: the point (0,0,direction_) is mapped into the parent's local space and
    /// negated, so the team is pushed away from the side it faces.
    /// </summary>
    public IEnumerator PlayHit()
    {
        AnimationCurve ac = BattleController.combatCurveSet.GetCurve("shake");
        Vector3 offset = new Vector3(0f,0f,direction_);
        offset = -(transform.parent.worldToLocalMatrix.MultiplyPoint(offset));
        yield return Coroutines.Run(PlayShake("shake",offset),"Combat");
    }

    /// <summary>
    /// Shakes the team by moving offsetObj along offset, scaled by the named curve, while member
    /// chasing is on. It must not run before OnDataChanged has created offsetObj.
    /// </summary>
    public IEnumerator PlayShake(string curveName,Vector3 offset)
    {
        OpenChaseEffect(true);

        AnimationCurve ac =  BattleController.combatCurveSet.GetCurve(curveName);

        float start = 0f;
        // Duration is shakeTime scaled by BattleController.timeFactor; at factor 1 the shake lasts
        // 0.5 s, about 30 frames at 60 fps.
        float tTime = shakeTime*BattleController.timeFactor;
        while( start<1f )
        {
            float progress = ac.Evaluate(start);
            offsetObj.transform.localPosition = offset*progress;

            float nStart = Mathf.Clamp01(start+FC.Time.deltaTime/tTime);
            start = nStart;
            yield return null;
        }
        // The loop stops once progress reaches 1 without drawing that last curve value; this reset
        // puts the team back at its formation position.
        offsetObj.transform.localPosition = Vector3.zero;

        OpenChaseEffect(false);
    }

    public void SetTint(Color tint)
    {
        for( int i=0; i<members_.Count; ++i )
        {
            members_[i].tint = tint;
        }
    }

    /// <summary>
    /// Replaces only the RGB of each member's tint and keeps its alpha, so a fade in progress is
    /// not undone.
    /// </summary>
    public void SetTintColor(Color color)
    {
        for( int i=0; i<members_.Count; ++i )
        {
            Color origin = members_[i].tint;
            origin.r = color.r;
            origin.g = color.g;
            origin.b = color.b;
            members_[i].tint = origin;
        }
    }

    /// <summary>
    /// Replaces only the alpha of each member's tint and keeps the colour set by SetTintColor.
    /// </summary>
    public void SetTintAlpha(float alpha)
    {
        for( int i=0; i<members_.Count; ++i )
        {
            Color origin = members_[i].tint;
            origin.a = alpha;
            members_[i].tint = origin;
        }
    }

    /// <summary>
    /// Fades member alpha from 'from' to 'to' over time*timeFactor seconds.
    /// </summary>
    public IEnumerator SetTintAlpha(float from,float to,float time)
    {
        float start = 0f;
        float tTime = time*BattleController.timeFactor;

        while( start<1f )
        {
            // Progress is advanced before it is applied, so the first frame is already past 'from'
            // and the last frame lands exactly on 'to'.
            start = Mathf.Clamp01(start+FC.Time.deltaTime/tTime);
            SetTintAlpha(Mathf.Lerp(from,to,start));
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Relies on the PositionChase that OnDataChanged adds to every member.
    /// </summary>
    public void OpenChaseEffect(bool on)
    {
        for( int i=0; i<members_.Count; ++i )
        {
            members_[i].GetComponent<PositionChase>().enabled = on;
        }
    }

    // 改变属性，最大HP和ATK也是一种属性
    private void ChangeProperty(string name,int delta,bool playHit = true)
    {
        // Reads the current integer from data_ and adds delta. Only HP is clamped: with HP 30,
        // maxHP 100 and delta -50 the stored HP becomes 0 and 50 is shown in red, while ATK can go
        // below 0.
        JValue val = data_[name] as JValue;
        int value = (int)val;
        value += delta;

        if( name==PropertyHP )
        {
            int maxHP = (int)data_[PropertyMaxHP];
            value = Mathf.Clamp(value,0,maxHP);

            if( delta>0 ){
                SoundHelper.PlaySFX("SFX/Battle/Heal");

            }
            else if(playHit) {
                // Loss or zero change with playHit set starts a shake that is not awaited; a gain
                // plays the heal sound instead.
                Coroutines.Run(PlayHit(),"Combat");
            }
            
            // The sign is flipped so damage shows as positive: a delta of -50 shows "50" in red,
            // +20 shows "20" in green.
            ShowDamageNum(-delta);
        }

        // Written back into the same JValue inside data_, so anything bound to this record sees
        // the new value after EventRefresh.
        val.Value = value;

        actions.Emit("EventRefresh");
    }

    // 增加Buff
    private IEnumerator AddBuff(JObject buff)
    {
        // Waits one frame before changing data.
        yield return null;

        // Combo buffs go to the separate "combo" list and are applied and shown like a new buff.
        int isCombo = Util.ParseInt(buff["isCombo"],0);
        if( isCombo==1 )
        {
            // 合击BUFF 不叠加，只增加
            AddCombo(buff);
        }
        else
        {
            // The "buff" object, keyed by buffId, is created on first use.
            JObject buffs = data_["buff"] as JObject;
            if( buffs==null )
            {
                buffs = new JObject();
                data_["buff"] = buffs;
            }
            string buffID = buff["buffId"].ToString();
            // Stacking writes the summed count into the stored copy. CaculateBuff then applies
            // only the incoming increment.
            if( buffs.Property(buffID)!=null )
            {
                JObject oBuff = buffs[buffID] as JObject;
                int buffNum = Util.ParseInt(oBuff["buffNum"],0);
                buffNum += Util.ParseInt(buff["buffNum"],0);

                //叠加
                oBuff["buffNum"] = buffNum;
                SyncBuffList();
                CaculateBuff(buff);

                // Stacking exits early, so the effect is not shown again.
                yield break;
            }
            else
            {
                // A deep copy is stored, so summing buffNum on later stacks does not change the
                // caller's buff object.
                JToken nBuff = buff.DeepClone();
                buffs.Add(buffID,nBuff);
                SyncBuffList();
            }

        }

        // New buffs apply their full buffNum and then play the buff sound and VFX.
        CaculateBuff(buff);
        yield return Coroutines.Run(ShowBuffEffect(buff,1),"Combat");
    }

    /// <summary>
    /// Waits one frame; combos are removed by skillId, other buffs by buffId. An unknown buffId
    /// changes nothing.
    /// </summary>
    private IEnumerator DelBuff(JObject buff)
    {
        yield return null;
        int isCombo = Util.ParseInt(buff["isCombo"],0);
        if( isCombo==1 )
        {
            DelCombo(buff);
        }
        else
        {
            JObject buffs = data_["buff"] as JObject;
            string buffID = buff["buffId"].ToString();
            if( buffs.Property(buffID)!=null )
            {
                buffs.Property(buffID).Remove();
                SyncBuffList();

                // The -1 sign subtracts the buffNum carried by this removal message, not the
                // summed count stored for the buff.
                CaculateBuff(buff,-1);
            }
        }
    }

    /// <summary>
    /// addOrRemove 0 applies only the triggered cases of CaculateBuff; for ATK this adds 0 and just
    /// refreshes.
    /// </summary>
    private IEnumerator TriggerBuff(JObject buff)
    {
        yield return null;
        CaculateBuff(buff,0);
        yield return Coroutines.Run(ShowBuffEffect(buff,0),"Combat");
    }

    /// <summary>
    /// Appends a copy without checking for an existing entry, so the same combo can be listed more
    /// than once.
    /// </summary>
    private void AddCombo(JObject combo)
    {
        JArray ja = data_["combo"] as JArray;
        if( ja==null )
        {
            ja = new JArray();
            data_["combo"] = ja as JArray;
        }
        JToken t = combo.DeepClone();
        ja.Add(t);
    }

    /// <summary>
    /// Removes only the first entry whose skillId matches; entries without skillId compare as 0.
    /// </summary>
    private void DelCombo(JObject combo)
    {
        JArray ja = data_["combo"] as JArray;
        if( ja==null )
        {
            return;
        }
        for( int i=0; i<ja.Count; ++i )
        {
            JObject jo = ja[i] as JObject;
            if( Util.ParseInt(jo["skillId"],0)==Util.ParseInt(combo["skillId"],0) )
            {
                ja.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds "buffList" as an array copy of the keyed "buff" object, creating the array on first
    /// use.
    /// </summary>
    private void SyncBuffList()
    {
        JObject buffs = data_["buff"] as JObject;

        JArray buffList = data_["buffList"] as JArray;
        if( buffList==null )
        {
            buffList = new JArray();
            data_.Add("buffList",buffList);
        }
        // Cleared and refilled on every call, so the list always mirrors the current buffs in
        // their property order.
        buffList.Clear();

        foreach(JProperty p in buffs.Properties())
            buffList.Add(p.Value.DeepClone());
    }

    /// <summary>
    /// addOrRemove is 1 for add, -1 for remove and 0 for trigger. ATK is changed by sign*buffNum,
    /// so a 3-point ATK buff adds 3 and its removal subtracts 3. Revive, KillNow and HP change HP
    /// only when triggered.
    /// </summary>
    private void CaculateBuff(JObject buff,int addOrRemove = 1)
    {
        string buffType = buff["buffType"].ToString();
        int value = Util.ParseInt(buff["buffNum"],0);
        switch( buffType )
        {
        case PropertyATK:
            {
                ChangeProperty(PropertyATK,(addOrRemove)*value);
            }
            break;
        case PropertyMaxHP:
            break;
        case "AvoidHurt":// 免伤一次
            break;
        case "stun":
            break;
        case "freeze":
            break;
        case "silence":
            break;
        case "Revive":
            {
                if( addOrRemove==0 )
                    ChangeProperty(PropertyHP,value);
                
            }
            break;
        case "KillNow":
            {
                if( addOrRemove==0 )
                    ChangeProperty(PropertyHP,-value);
                
            }
            break;
        case PropertyHP:
            {
                if( addOrRemove==0 )
                    ChangeProperty(PropertyHP,value);
            }
            break;
        default:
            break;
        }

        actions.Emit("EventRefresh");
    }

    /// <summary>
    /// Looks up the VFX only when the buff carries effectId; a missing effect still plays the buff
    /// sound.
    /// </summary>
    private IEnumerator ShowBuffEffect(JObject buff,int addOrRemove)
    {
        GDS_SkillEffect se = null;
        if(buff!=null && buff.Property("effectId")!=null){
            var effectId = buff["effectId"].ToString();
            se = GDSUtil.getSkillEffect(effectId);
        }

        // Add (1) and trigger (0) play the sound and VFX; a negative value shows nothing.
        if( addOrRemove>=0 )
        {
           
            SoundHelper.PlaySFX("SFX/Battle/Buff");

            if(se!=null){
                ShowEffect(se.VFX,1.5f,3f);
                yield return new WaitForSeconds(1f);
            }
        }
        yield return null;
    }

    /// <summary>
    /// Shows a named VFX on this team, reusing an inactive pooled instance when one exists.
    /// </summary>
    private void ShowEffect(string name,float lifeTime = 1.5f,float height = 1.5f){
        FC.Debug.Log("-------------------------Show Effect--------------------------"+name);
        if(string.IsNullOrEmpty(name)){
            return;
        }
        // A reused instance keeps the position it was created with and gets GetEffect's default
        // life of 1 s, not lifeTime.
        GameObject effect = effectPool_.GetEffect(name);
        if(effect==null){
            GameObject p = BattleController.effectSet.GetEffect(name);
            if( p!=null )
            {
                effect = Object.Instantiate(p) as GameObject;
                Util.Parent(gameObject,effect);
                // New instances sit 0.6 units along local x and 'height' units up from the team
                // root.
                effect.transform.localPosition = new Vector3(0.6f,height,0f);
                // The tag combines this component's instance ID with the effect name, so
                // RemoveEffect hides only this team's copies.
                effectPool_.AddEffect(name,effect,lifeTime,GetInstanceID().ToString()+name);

                Assets.FixupEditorMaterials(effect);
            }
            else
            {
                FC.Debug.LogError("can not find effect vfx "+name);
            }
        }
        if( effect!=null )
            effect.SetActive(true);
    }

    /// <summary>
    /// Hides this team's active instances of the named effect early, using the same tag ShowEffect
    /// built.
    /// </summary>
    private void RemoveEffect(string name){
        if(string.IsNullOrEmpty(name))
            return;

        effectPool_.ReleaseEffect(GetInstanceID().ToString()+name);
    }



    /// <summary>
    /// Shows the number above the first member and does nothing for an empty team. DamageNum
    /// instances are pooled under one name with a 1 s life and no tag.
    /// </summary>
    private void ShowDamageNum(int damage){
        if(members_.Count>0)
        {
            BattleFigure figure = members_[0];
            GameObject effect = effectPool_.GetEffect("DamageNum");
            if(effect==null){
                GameObject p = BattleController.effectSet.GetEffect("DamageNum");
                if( p!=null )
                {
                    effect = Object.Instantiate(p) as GameObject;
                    Util.Parent(figure.gameObject,effect);
                    effect.transform.localPosition = new Vector3(0,1.5f,0);
                    effectPool_.AddEffect("DamageNum",effect,1f);

                    Assets.FixupEditorMaterials(effect);
                }
                else
                {
                    FC.Debug.LogError("can not find effect vfx DamageNum");
                }
            }
            if( effect!=null ){
                effect.SetActive(true);

                TextMesh tm = effect.GetComponentInChildren<TextMesh>();
                if( tm!=null ){
                    tm.text = Mathf.Abs(damage).ToString();
                    // Positive values (damage) are red; zero and negative values (healing) are
                    // green. The text is always the absolute value.
                    tm.color = damage>0?Color.red:Color.green;
                }
            }
        }
    }

    /// <summary>
    /// Only handles HP 0 by marking every member dead; it never marks members alive again.
    /// </summary>
    public void SetTeamState()
    {
        int hp = (int)(data_[PropertyHP] as JValue);
        if (hp == 0)
        {
	        foreach(var member in members_)
	        {
	            member.SetAlive(false);
	        }
        }
    }

    /// <summary>
    /// Acts only on a change of HP since the last call, and only the crossing of 0 has visible
    /// effects. From 40 to 0 it fades out over 0.5 s, marks figures dead and plays a death sound;
    /// from 0 to 25 it fades in, marks them alive and plays the heal sound; from 40 to 25 it only
    /// records 25.
    /// </summary>
    private IEnumerator PlayDieOrRevive()
    {
        int hp = (int)(data_[PropertyHP] as JValue);
        if( hp!=oldHP )
        {
            // The fade is awaited before the alive flags change, so figures stay alive until they
            // are invisible.
            if( hp==0 && oldHP!=0 )
            {
                yield return Coroutines.Run(SetTintAlpha(1f,0f,0.5f),"Combat");

                foreach(var figure in members_)
                {
                    figure.SetAlive(false);
                }

                if( isBoss ){
                    SoundHelper.PlaySFX("SFX/Boss/Death");
                }else{
                    SoundHelper.PlaySFX("SFX/Battle/Death");
                }
            }
            if( hp!=0 && oldHP==0 )
            {
                yield return Coroutines.Run(SetTintAlpha(0f,1f,0.5f),"Combat");

                foreach(var figure in members_)
                {
                    figure.SetAlive(true);
                }

                SoundHelper.PlaySFX("SFX/Battle/Heal");
            }

            oldHP = hp;

            FC.Debug.Log(direction_.ToString()+"-----------"+data_["squadId"]+" -----"+(hp-oldHP)+"  "+hp);
        }

        yield return null;
    }

    /// <summary>
    /// Ages pooled effects every frame so expired ones are hidden.
    /// </summary>
    private void Update()
    {
        effectPool_.Update(FC.Time.deltaTime);
    }

#region Team Action


    /// <summary>
    /// Animates the team from its current slot to newIndex and records it as the current slot. Each
    /// axis follows its own curve, and alpha follows swapAlpha. index_ is left unchanged, so
    /// RestoreIndex can move it back.
    /// </summary>
    public IEnumerator ChangeIndex(int newIndex)
    {
        // Returns at once when already in that slot or while another swap runs; the request is
        // dropped, not queued.
        if( currIndex_!=newIndex && animIndex==-1 )
        {
            animIndex = newIndex;
            
            AnimationCurve xCurve = BattleController.combatCurveSet.GetCurve("swapX");
            AnimationCurve yCurve = BattleController.combatCurveSet.GetCurve("swapY");
            AnimationCurve zCurve = BattleController.combatCurveSet.GetCurve("swapZ");
            
            AnimationCurve alphaCurve = BattleController.combatCurveSet.GetCurve("swapAlpha");
            
            Vector3 origin = Vector3.right*radius_;
            Quaternion rot = GetTeamRot(newIndex);
            Vector3 destPos = rot*origin;

            // The start comes from currIndex_'s slot position, not from where the transform is
            // now.
            rot = GetTeamRot(currIndex_);
            Vector3 startPos = rot*origin;
            
            float start = 0f;
            float tTime = fomationTime*BattleController.timeFactor;
            while( start<1f )
            {
                Vector3 animPos = new Vector3(xCurve.Evaluate(start),yCurve.Evaluate(start),zCurve.Evaluate(start));
                // Component-wise scaling: a curve value of 0 on an axis keeps the start coordinate
                // and 1 reaches the destination coordinate.
                animPos.Scale(destPos-startPos);
                
                gameObject.transform.localPosition = animPos+startPos;
                
                start = Mathf.Clamp01(start+FC.Time.deltaTime/tTime);
                
                // Alpha is set every frame from the swap curve; nothing restores it afterwards, so
                // the curve's end value is the alpha left behind.
                SetTintAlpha(alphaCurve.Evaluate(start));
                
                yield return null;
            }

            // The final frame's position comes from the last curve sample before progress reached
            // 1; the slot is recorded here.
            currIndex_ = newIndex;
            animIndex = -1;
        }
    }

    /// <summary>
    /// Returns the team to the slot given by Link.
    /// </summary>
    public IEnumerator RestoreIndex()
    {
        yield return Coroutines.Run(ChangeIndex(index_),"Combat");
    }

#endregion
    /// <summary>
    /// Adds or reuses the component and binds it to a data path. dir is 1 for one side and negative
    /// for the other; a negative value mirrors member z positions, slot angles and figures.
    /// </summary>
    static public BattleTeam Link( GameObject go,string dsID,string path, int index,Camera cam , float dir=1)
    {
        BattleTeam bt = go.GetComponent<BattleTeam>();
        if( bt==null )
            bt = go.gameObject.AddComponent<BattleTeam>();
        
        // Every field is set before Sync, so anything Sync triggers sees the slot, camera and
        // direction.
        bt.dataStoreID = dsID;
        bt.dataPath = path;
        bt.index_ = index;
        bt.camera_ = cam;
        bt.direction_ = dir;
        
        bt.Sync();

        return bt;
    }
}
