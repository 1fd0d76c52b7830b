/*
 * Turns an ability skill's data record into a passive buff on the skill's owner. The SkillData
 * setter stores the record and copies its Id, name and description onto the base Skill. Apply then
 * reads the record's type, picks one status effect for it and creates a GameBuff. That buff gets
 * the record's value and target, the owner for both unit arguments, and this skill as the last
 * argument.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class AbilitySkill : Skill
{
	/// <summary>
	/// Unity serializes this field, and a value written here by the inspector or by deserialization
	/// bypasses the SkillData setter, so Id, SkillName and SkillDescription are not copied from it.
	/// </summary>
	[SerializeField]
	ExAbilitySkill skillData;
	
	public ExAbilitySkill SkillData
	{
		get
		{
			return skillData;
		}
		set
		{
			// Only this setter keeps the base Skill's Id, name and description in step with the
			// record; each assignment overwrites all three.
			skillData = value;
			Id = skillData.Id;
			SkillName = skillData.SkillName;
			SkillDescription = skillData.SkillDescription;
		}
	}

	/// <summary>
	/// SkillData must be set before this is called. Types are matched in order, and a type not
	/// listed here creates no buff. Each call that passes a type's guard creates a new GameBuff, so
	/// calling Apply twice creates two.
	/// </summary>
	public void Apply()
	{
		// Attack, HP, move, back-attack and the four SP types need a positive SkillValue before a
		// buff is made; for example, SK_HP_UP with SkillValue 0 creates nothing, whatever
		// SkillTarget is.
		if (skillData.type == AbilitySkillType.SK_ATTACK_UP)
		{
			if (skillData.SkillValue > 0)
			{
				//공격력 상승 버프 적용하기
				GameBuff.Create(
					GameStatusEffectType.AttackUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_HP_UP)
		{
			if (skillData.SkillValue > 0)
			{
				//Hp 패시브
				GameBuff.Create(
					GameStatusEffectType.HpUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
				
			}
		}
		else if (skillData.type == AbilitySkillType.SK_MOVE_POWER_UP)
		{
			if (skillData.SkillValue > 0)
			{
				//무브 포인트 Up
				GameBuff.Create(
					GameStatusEffectType.MoveUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_BACK_ATTACK_UP)
		{
			if (skillData.SkillValue > 0)
			{
				//후방 공격 업
				GameBuff.Create(
					GameStatusEffectType.BackAttackUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_ELEMENT_ATTACK_UP)
		{
			// Element, job and team types and SK_ANTI_SKILL check SkillTarget instead of
			// SkillValue, so SkillTarget 2 with SkillValue 0 still creates a buff, with value 0.
			if (skillData.SkillTarget > 0)
			{
				//속성 공격 업
				GameBuff.Create(
					GameStatusEffectType.ElementAttackUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_ELEMENT_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
			{
				//속성 방어 업
				GameBuff.Create(
					GameStatusEffectType.ElementDefenseUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_JOB_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
			{
				//직업 공격 업
				GameBuff.Create(
					GameStatusEffectType.JobAttackUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_JOB_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
			{
				//직업 방어 업
				GameBuff.Create(
					GameStatusEffectType.JobDefenseUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_TEAM_ATTACK_UP)
		{
			if (skillData.SkillTarget > 0)
			{
				//진영 공격력
				GameBuff.Create(
					GameStatusEffectType.TeamAttackUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_TEAM_DEFENSE_UP)
		{
			if (skillData.SkillTarget > 0)
			{
				//진영 방어력
				GameBuff.Create(
					GameStatusEffectType.TeamDefenseUp,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_SP_HIT)
		{
			if (skillData.SkillValue > 0)
			{
				//SP STACK HIT
				GameBuff.Create(
					GameStatusEffectType.SpBonusHit,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_SP_KILL)
		{
			if (skillData.SkillValue > 0)
			{
				//SP STACK KILL
				GameBuff.Create(
					GameStatusEffectType.SpBonusKill,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_SP_ROUND)
		{
			if (skillData.SkillValue > 0)
			{
				//SP STACK ROUND
				GameBuff.Create(
					GameStatusEffectType.SpBonusRound,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
		else if (skillData.type == AbilitySkillType.SK_SP_TURN)
		{
			if (skillData.SkillValue > 0)
			{
				//SP STACK TURN
				GameBuff.Create(
					GameStatusEffectType.SpBonusTurn,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
				
			}
		}
		else if (skillData.type == AbilitySkillType.SK_ANTI_SKILL)
		{
			if (skillData.SkillTarget > 0)
			{
				//상대 스킬 무효화
				GameBuff.Create(
					GameStatusEffectType.AntiSkill,
					SkillData.SkillValue,
					SkillData.SkillTarget,
					Owner,
					Owner,
					this
				);
			}
		}
	}
	
	/// <summary>
	/// Does nothing here; subclasses may override it to act on the given units, and Apply never
	/// calls it.
	/// </summary>
	public virtual void Excute(List<Unit> unitList)
	{
	}

}
