/*
 * Base for player active skills. Assigning SkillData copies the id, effect name and attack ratio
 * into the skill. The size, ratio, multi-hit and scope getters read straight from that data, so it
 * must be set before any of them is called. Subclasses drive timing through UpdateTime and hits
 * through OnSkillCollision, and keep contactList and shapeList up to date.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveSkill : Skill {
    public  string              fxName;
    public  bool                onActiveSkill;
    protected float             skillTimer;

    [SerializeField]
    protected List<Unit>        contactList = new List<Unit>();
    public List<SkillObject>    shapeList = new List<SkillObject>();
    [SerializeField]
    protected ExActiveSkill     skillData;

    public List<Unit> ContactList
    {
        get { return contactList; }
    }

    public ExActiveSkill SkillData
    {
        get { return skillData; }
        set
        {
            skillData   = value;
            Id          = skillData.Id;
            fxName      = skillData.SkillInfo.fxName;
            // SkillValue takes the same attack ratio that GetAttackRatio returns.
            SkillValue  = skillData.attackRatioValue;
        }
    }

    public virtual void UpdateTime()
    {

    }

    public void AddSkillObject(SkillObject shape)
    {
        shapeList.Add(shape);
    }

    public void RemoveSkillObject(SkillObject shape)
    {
        shapeList.Remove(shape);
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

    public virtual void OnSkillCollision(Unit unit)
    {

    }
}
