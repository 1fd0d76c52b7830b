/*
 * Represents an ultimate skill. When executed on a target, it places itself and its effect at the
 * target's center, spends the owner's SP, and joins SkillManager's ultimate registry. SkillManager
 * then passes it contacts through OnSkillCollision and advances its timer with UpdateTime, which
 * ends the active phase after attackTime and removes the skill after totalTime. Units already
 * touched are kept in contactList so each is processed once per cast. CheckSecondaryEffect later
 * applies the data-driven extra effect to that same list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UltimateSkill : Skill
{
    [SerializeField]
    private List<Unit>  contactList = new List<Unit>();
    public List<Unit> ContactList
    {
        get
        {
            return contactList;
        }
    }

    [SerializeField]
    protected ExUltimateSkill skillData;
    public ExUltimateSkill SkillData
    {
        get
        {
            return skillData;
        }

        // SkillData must be set before Execute: this setter copies the effect name into fxName,
        // which Execute uses, and the attack ratio into SkillValue.
        set
        {
            skillData = value;
            fxName    = skillData.fx;
            SkillValue = skillData.attackRatioValue;
        }
    }

    public string fxName;
    public bool onActiveSkill;
    public float skillTimer;

	override protected void OnFinalize()
	{
		// Deregisters the skill so SkillManager stops calling into it once it is finalized.
		SkillManager.RemoveUltimateSkill(this);
	}

    public override void Execute(Unit other)
    {
        // Resets the contact list, phase flag and timer so the same component can be cast again;
        // registration comes last, after this state is ready.
        contactList.Clear();
        onActiveSkill = true;
        skillTimer = 0;

        StartCoroutine(ConsumeCost());

        // Both the skill and its effect are placed at the target's center on the z = 0 plane.
        transform.position = new Vector3( other.CenterPosition.x,  other.CenterPosition.y, 0.0f);

        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3( other.CenterPosition.x,  other.CenterPosition.y, 0.0f), true);

        SkillManager.AddUltimateSkill(this);
    }

    /// <summary>
    /// Runs in two phases. While onActiveSkill is true, the first call that finds the timer past
    /// attackTime ends the active phase and shakes the camera. After that, once the timer passes
    /// totalTime, the skill leaves SkillManager's list. Each call adds Time.fixedDeltaTime, so with
    /// attackTime 0.5, totalTime 2 and a 0.02 step, the phase ends after roughly 26 calls and
    /// deregistration follows after roughly 101.
    /// </summary>
    public void UpdateTime()
    {
        if (false == onActiveSkill)
        {
            if (skillTimer > skillData.totalTime)
            {
                SkillManager.RemoveUltimateSkill(this);
            }
        }
        else
        {
            if (skillTimer > skillData.attackTime)
            {
                onActiveSkill = false;
                CameraExtension.ShakeBig(2.0f);
            }
        }
        skillTimer += Time.fixedDeltaTime;
    }

    /****************************************************************************/
    /*  Size                                                                    */
    /****************************************************************************/
    /*
     * 해당 스킬의 타격 영역 크기을 가져옵니다.
     * @return float 해당 스킬의 타격 영역 크기
     */
    public override float GetSize()
    {
        return skillData.size;
    }

    /****************************************************************************/
    /*  Type                                                                    */
    /****************************************************************************/
    /*
     * 해당 스킬의 타격 판정 타입을 가져옵니다.
     * @return SkillScopeType 해당 스킬의 타격 판정 타입
     */
    public override SkillScopeType GetScopeType()
    {
        return skillData.scopeType;
    }

    /****************************************************************************/
    /*  Attack Ratio                                                            */
    /****************************************************************************/
    /*
     * 해당 스킬의 공격 비율을 가져옵니다.
     * @return float 해당 스킬의 공격 비율
     */
    public override float GetAttackRatio()
    {
        return skillData.attackRatioValue;
    }

    /****************************************************************************/
    /*  Multi Hit                                                               */
    /****************************************************************************/
    /*
     * 해당 스킬의 타격 횟수를 가져옵니다.
     * @return int 해당 스킬의 타격 회수
     */
    public override int GetMultiHitCount()
    {
        return skillData.multiHitNum;
    }

    /*
     * 해당 스킬의 타격 간격을 가져옵니다.
     * @return float 해당 스킬의 타격 간격
     */
    public override float GetMultiHitTime()
    {
        return skillData.multiHitTime;
    }
    IEnumerator ConsumeCost()
    {
        // Spends all of the owner's SP by setting IB_SP to 0; the yield only makes this a
        // coroutine that ends on the next frame.
        Owner.SetData("IB_SP", 0);
        yield return null;
    }

    /// <summary>
    /// Accepts contacts only during the active phase, once skillTimer has reached attackTime.
    /// Because UpdateTime ends that phase on the first call after the timer passes attackTime, the
    /// hit window is usually a single collision pass. Only enemies take damage and knockback, but
    /// every unit that gets this far is added to contactList, so allies also reach
    /// CheckSecondaryEffect.
    /// </summary>
    public void OnSkillCollision(Unit unit)
    {
        if(contactList.Contains(unit))
            return;
        if(onActiveSkill && skillTimer >= SkillData.attackTime)
        {
            if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
            {
                StartCoroutine(Owner.SkillAttack(unit, this));
                
                // Knockback speed and distance are converted from user meters to game meters
                // before the impulse is applied.
                Vector3 knockbackDirection = Skill.GetKnockbackDirection(Owner, unit, skillData.knockbackDirectionType);
                unit.Impulse(knockbackDirection, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
            }
            contactList.Add(unit);
        }
    }

    /// <summary>
    /// Applies the skill's secondary effect to each unit in contactList. Each branch filters by the
    /// unit's relation to the owner, and most also require a positive SecondaryEffectValue.
    /// </summary>
    public void CheckSecondaryEffect()
    {
        // Buffs created below last 5 when the owner is a user unit and 4 otherwise.
        int lifespan = Owner.IsUser ? 5 : 4;
        for (int i = 0; i < contactList.Count; ++i)
        {
            Unit unit = contactList[i];
            if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.NONE )
            {
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.HP_RECOVERY)
            {
                // HP recovery reaches the owner and teammates, SP recovery reaches only teammates,
                // and movement recovery reaches only the owner itself.
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM) && SkillData.SecondaryEffectValue > 0)
                {
                    unit.RecoveryHPPercent(Owner, SkillData.SecondaryEffectValue, 0.0f);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SP_RECOVERY)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.TEAM) && SkillData.SecondaryEffectValue > 0)
                {
                    unit.RecoverySP(Owner, SkillData.SecondaryEffectValue, 0.0f);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_RECOVERY)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ME) && SkillData.SecondaryEffectValue > 0)
                {
                    // Pushes the owner along its current direction by the effect value converted
                    // to game meters, at its own movement speed, and starts the run animation.
                    unit.Shoot(unit.Direction, GameMeterData.UserMeterToGameMeter(SkillData.SecondaryEffectValue), unit.MovementSpeed.MeterGame);
                    unit.SetAnimationRun(true);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.FAINTING)
            {
                // Only enemy mobs are affected here; the effect value is passed to Mob.AddTurn and
                // the fainting effect is shown.
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY) && SkillData.SecondaryEffectValue > 0 && unit.IsMob)
                {
                    unit.Mob.AddTurn(SkillData.SecondaryEffectValue);
                    unit.ShowFX(Unit.UnitFXType.FX_FAINTING);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SILENCE)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY))
                {
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.WOUND)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY) && SkillData.SecondaryEffectValue > 0)
                {
                    // Buffs take the effect value, this skill as their source, and the lifespan
                    // computed above. Enemies receive DamageFixed, AttackDown and MoveDown buffs,
                    // while the owner and teammates receive AttackUp and MoveUp.
                    GameBuff.Create(GameStatusEffectType.DamageFixed, SkillData.SecondaryEffectValue, 0, Owner, unit, this, lifespan);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_UP)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM) && SkillData.SecondaryEffectValue > 0)
                {
                    GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, lifespan);
                }
                else
                {
                    
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_DOWN)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY) && SkillData.SecondaryEffectValue > 0)
                {
                    GameBuff.Create(GameStatusEffectType.AttackDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, lifespan);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_UP)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM) && SkillData.SecondaryEffectValue > 0)
                {
                    GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, lifespan);
                }
            }
            else if(SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_DOWN)
            {
                if(Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY) && SkillData.SecondaryEffectValue > 0)
                {
                    GameBuff.Create(GameStatusEffectType.MoveDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, lifespan);
                }
            }
            else
            {
                
            }
        }
    }
}
