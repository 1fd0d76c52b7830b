/*
 * Applies an emblem's passive bonus to every user unit. Assigning SkillData copies its id, name
 * and description. Apply then walks EntityManager.UserUnitList and, for the one effect type the
 * data names, creates a new GameBuff on each unit, owned by this skill's owner. Each Apply call
 * creates fresh buffs, so calling it twice gives each unit two buffs. Types that match no branch
 * create nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class EmblemSkill : Skill {
    [SerializeField]
    private ExEmblemData        skillData;

    public ExEmblemData SkillData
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
        // The list is read when Apply runs, so units added later get no buff from this call.
        List<Unit> uList = EntityManager.UserUnitList;

        for( int i = 0; i < uList.Count; i++ )
        {
            Unit unit = uList[i];
            // The type is re-checked for each unit, but it does not change inside the loop, so
            // every unit gets the same kind of buff.
            if( SkillData.type == EmblemEffectType.EBLEM_ATTACK_UP )
            {
                // Flat bonuses need a positive SkillValue and pass it as both status and target
                // value, so a value of 10 gives a buff named "Buff Attack (10), (10)".
                if( SkillData.SkillValue > 0 )
                {
                    // Owner is the emblem's holder and unit is the receiver. This skill is
                    // recorded so that killing the buff can remove it from the skill.
                    GameBuff.Create( GameStatusEffectType.AttackUp, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_HP_UP )
            {
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.HpUp, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_MOVE_POWER_UP )
            {
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.MoveUp, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_BACK_ATTACK_UP )
            {
                // Back attack is gated on SkillTarget, which becomes the buff's target value; the
                // bonus amount is SkillValue.
                if( SkillData.SkillTarget > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.BackAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_ELEMENT_ATTACK_UP)
            {
                // Targeted bonuses are gated on SkillTarget rather than SkillValue, because
                // SkillTarget picks the element, job or team slot. A zero or negative target means
                // no buff even when the value is positive.
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create( GameStatusEffectType.ElementAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_ELEMENT_DEFENSE_UP)
            {
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create( GameStatusEffectType.ElementDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_JOB_ATTACK_UP)
            {
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create(GameStatusEffectType.JobAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_JOB_DEFENSE_UP)
            {
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create(GameStatusEffectType.JobDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_TEAM_ATTACK_UP)
            {
                // Team bonuses are keyed by SkillTarget in each unit's team bonus dictionary.
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create(GameStatusEffectType.TeamAttackUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if (SkillData.type == EmblemEffectType.EBLEM_TEAM_DEFENSE_UP)
            {
                if (SkillData.SkillTarget > 0)
                {
                    GameBuff.Create(GameStatusEffectType.TeamDefenseUp, SkillData.SkillValue, SkillData.SkillTarget, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_SP_HIT )
            {
                // The SP bonuses go back to the flat form, gated on SkillValue.
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.SpBonusHit, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_SP_KILL )
            {
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.SpBonusKill, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_SP_ROUND )
            {
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.SpBonusRound, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            if( SkillData.type == EmblemEffectType.EBLEM_SP_TURN )
            {
                if( SkillData.SkillValue > 0 )
                {
                    GameBuff.Create( GameStatusEffectType.SpBonusTurn, SkillData.SkillValue, SkillData.SkillValue, Owner, unit, this );
                }
            }
            else
            {

            }
        }
    }


    /// <summary>
    /// Does nothing here; Apply is the method that creates the buffs.
    /// </summary>
    public virtual void Excute( List<Unit> unitList )
    {

    }

    public virtual void Clear()
    {

    }
}
