/*
 * Base for monster active skills, parallel to ActiveSkill. Assigning SkillData copies the skill
 * type, effect name and attack ratio, and the size, ratio, multi-hit and scope getters read from
 * that data. It adds a type field and an integer list of extra data, which SetExDataList replaces
 * wholesale.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobActiveSkill : Skill {
    public  string              fxName;
    public  MobActiveSkillType  type;
    public  bool                onActiveSkill;
    protected float             skillTimer;

    [SerializeField]
    protected List<Unit>        contactList = new List<Unit>();
    public List<SkillObject>    shapeList = new List<SkillObject>();
    public List<int>            exDataList = new List<int>();
    [SerializeField]
    protected ExMobActiveSkill  skillData;

    public List<Unit> ContactList
    {
        get { return contactList; }
    }

    public virtual ExMobActiveSkill SkillData
    {
        get { return skillData; }
        set
        {
            skillData   = value;
            type        = skillData.SkillInfo.type;
            fxName      = skillData.SkillInfo.fxName;
            // SkillValue mirrors attackRatioValue, which is also what GetAttackRatio returns.
            SkillValue  = skillData.attackRatioValue;
        }
    }

    public virtual void UpdateTime()
    {

    }

    // 스킬에 충돌시
    public virtual void OnSkillCollision( Unit unit )
    {

    }

    public virtual void SetExDataList( List<int> list )
    {
        exDataList.Clear();
        // Copies the values, so later edits to the passed list do not change exDataList. A null
        // list makes AddRange throw.
        exDataList.AddRange( list );
    }

    public virtual void RenewExDataList()
    {

    }

    public override float GetSize()
    {
        return skillData.SkillInfo.size.MeterGame;
    }

    public override float GetAttackRatio()
    {
        return skillData.attackRatioValue;
    }

    public override int GetMultiHitCount()
    {
        return skillData.SkillInfo.multiHitNum;
    }

    public override float GetMultiHitTime()
    {
        return skillData.SkillInfo.multiHitTime;
    }

    public override SkillScopeType GetScopeType()
    {
        return skillData.SkillInfo.scopeType;
    }
}
