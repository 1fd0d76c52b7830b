/*
 * Applies a monster's passive ability to the monster itself. Assigning SkillData copies id, name
 * and description. Apply reads the ability type and either creates one GameBuff with the owner as
 * both source and target or, for the gravity field, spawns a GravityField on the owner. Each call
 * adds a new buff or field, and unmatched types do nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobAbilitySkill : Skill {
    [SerializeField]
    private ExMobAbilitySkill        skillData;

    public ExMobAbilitySkill SkillData
    {
        get { return skillData; }
        set
        {
            skillData   = value;
            Id          = skillData.Id;
            SkillName   = skillData.SkillName;
            SkillDescription = skillData.SkillDescription;
        }
    }

    public void Apply()
    {
        // Unlike emblems, every buff here passes SkillTarget as its target value, flat ones
        // included. An attack-up with value 10 and target 0 is therefore named "Buff Attack (0),
        // (10)".
        if( skillData.type == MobAbilitySkillType.SK_ATTACK_UP )
        {
            // Flat bonuses are gated on SkillValue. Element, job, team and anti-skill bonuses are
            // gated on SkillTarget, because GameBuff.Apply uses it to pick a slot.
            if( skillData.SkillValue > 0 )
            {
                GameBuff.Create( GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_HP_UP )
        {
            if( skillData.SkillValue > 0 )
            {
                GameBuff.Create( GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_MOVE_POWER_UP )
        {
            if( skillData.SkillValue > 0 )
            {
                GameBuff.Create( GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_ELEMENT_ATTACK_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                // A target of 1 selects the first element slot in the owner's bonus array.
                GameBuff.Create( GameStatusEffectType.ElementAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
            else
            {

            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_ELEMENT_DEFENSE_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                GameBuff.Create( GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
            else
            {

            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_JOB_ATTACK_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                GameBuff.Create( GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
            else
            {

            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_JOB_DEFENSE_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                GameBuff.Create( GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
            else
            {

            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_TEAM_ATTACK_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                // Team buffs use SkillTarget as the key in the owner's team bonus dictionary.
                GameBuff.Create( GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_TEAM_DEFENSE_UP )
        {
            if( skillData.SkillTarget > 0 )
            {
                GameBuff.Create( GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_ANTI_SKILL )
        {
            if( skillData.SkillTarget > 0 )
            {
                // SkillTarget is the id added to the owner's anti-skill list; SkillValue appears
                // only in the buff's name.
                GameBuff.Create( GameStatusEffectType.AntiSkill, SkillData.SkillValue, SkillData.SkillTarget, Owner, Owner, this );
            }
        }
        else
        if( skillData.type == MobAbilitySkillType.SK_GRAVITY_FIELD )
        {
            // The field is created with the owner's body transform and then moved to the owner's
            // center. SkillValue and the owner's scale are passed on to set its size.
            GravityField gravityField = EntityManager.Create<GravityField>( Owner.BodyTransform ).GetComponent<GravityField>();
            gravityField.Owner              = Owner;
            gravityField.transform.position = Owner.CenterPosition;
            gravityField.SetSize(SkillData.SkillValue, Owner.Scale);
        }
        else
        {

        }
    }


    /// <summary>
    /// Does nothing here; Apply creates the effects.
    /// </summary>
    public virtual void Excute( List<Unit> unitList )
    {

    }

    public virtual void Clear()
    {

    }
}
