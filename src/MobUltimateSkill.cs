/*
 * Runs a mob's ultimate attack from exported data. Execute centres the skill on the target, plays
 * its effect and registers with SkillManager. UpdateTime then advances the timer, ends the hit
 * window with a big camera shake after attackTime and unregisters after totalTime.
 * OnSkillCollision hits each enemy at most once during that window and records every unit it
 * touches. CheckSecondaryEffect later walks that record to apply the data's secondary effect.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MobUltimateSkill : Skill {
	public  string				 fxName;
					
	/// <summary>
	/// True from Execute until UpdateTime sees the timer exceed attackTime; OnSkillCollision only
	/// acts while it is set.
	/// </summary>
	public bool                  onActiveSkill;
	public float                 skillTimer;  
	
	[SerializeField]
	protected ExMobUltimateSkill skillData;

	public List<Unit> ContactList {
		get { return contactList; }
	}
	public ExMobUltimateSkill SkillData {
		get {
			return this.skillData;
		}
		// Assign before Execute: the setter copies the effect name that Execute plays and mirrors
		// attackRatioValue into SkillValue.
		set {
			skillData = value;
			this.fxName      = this.skillData.fx;
			this.SkillValue  = this.skillData.attackRatioValue;
		}
	}
	
	[SerializeField] private List<Unit> contactList = new List<Unit>();

	/// <summary>
	/// Destroying the object unregisters it, which covers removal before totalTime is reached.
	/// </summary>
	protected override void OnFinalize() {
		SkillManager.RemoveMobUltimateSkill(this);		
	}

	public override void Execute(Unit other) {
		contactList.Clear();
		onActiveSkill = true;
		skillTimer    = 0.0f;

		this.transform.position = new Vector3(other.CenterPosition.x, other.CenterPosition.y, 0.0f);
		
		Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3(other.CenterPosition.x, other.CenterPosition.y, 0.0f), true);
		SkillManager.AddMobUltimateSkill(this);		
	}
	
	public void UpdateTime() {
		if (onActiveSkill) {
			// The comparison is strict, so a timer exactly at attackTime keeps the window open for
			// one more step.
			if (skillTimer > skillData.attackTime) {
				onActiveSkill = false;
				CameraExtension.ShakeBig(2.0f);
			}
		}
		else if (skillTimer > skillData.totalTime) {
			SkillManager.RemoveMobUltimateSkill(this);
		}
		
		skillTimer += Time.fixedDeltaTime;
	}

	public override float GetSize() {
		return this.skillData.size;
	}
	public override SkillScopeType GetScopeType() {
		return this.skillData.scopeType;
	}
	
	public override float GetAttackRatio() {
		return this.skillData.attackRatioValue;
	}

	public override int GetMultiHitCount() {
		return this.SkillData.multiHitNum;
	}

	public override float GetMultiHitTime() {
		return this.SkillData.multiHitTime;
	}

	/// <summary>
	/// Hits need onActiveSkill and timer ≥ attackTime. They therefore land only in the short span
	/// after the timer reaches attackTime and before UpdateTime sees it pass, about one fixed step.
	/// Units already in contactList are skipped, so each unit is struck at most once per Execute.
	/// </summary>
	public void OnSkillCollision(Unit unit) {
		if (contactList.Contains(unit)) return;

		if (onActiveSkill && skillTimer >= SkillData.attackTime) {
			if (Unit.IsRelation(this.Owner, unit, Unit.Relation.ENEMY)) {
				StartCoroutine(this.Owner.SkillAttack(unit, this));

				Vector3 direction = Skill.GetKnockbackDirection(this.Owner, unit, this.skillData.knockbackDirectionType);
				unit.Impulse(direction, GameMeterData.UserMeterToGameMeter(this.skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(this.skillData.SkillInfo.knockbackDistance), this.Owner);
			}
			// Allies are recorded too, without damage, so CheckSecondaryEffect can heal or buff
			// them.
			contactList.Add(unit);
		}
	}

	/// <summary>
	/// Walks every unit recorded by OnSkillCollision. Healing and attack or move up go to the owner
	/// and its team; silence, fixed damage and attack or move down go to enemies; the remaining
	/// types do nothing. All of these but silence also require SecondaryEffectValue above zero.
	/// </summary>
	public void CheckSecondaryEffect() {
		const int flag = 4;
		for (int i = 0; i < contactList.Count; i++) {
			Unit unit = contactList[i];

			if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.NONE) {
				continue;
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.HP_RECOVERY) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM)) {
					if (SkillData.SecondaryEffectValue > 0.0f) {
						unit.RecoveryHPPercent(Owner, SkillData.SecondaryEffectValue, 0.0f);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SP_RECOVERY) {
				continue;
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_RECOVERY) {
				continue;
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.FAINTING) {
				continue;
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.SILENCE) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY)) {
					GameBuff.Create(GameStatusEffectType.Silence, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.WOUND) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY)) {
					if (SkillData.SecondaryEffectValue > 0.0f) {
						GameBuff.Create(GameStatusEffectType.DamageFixed, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_UP) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM)) {
					if (SkillData.SecondaryEffectValue > 0.0f) {
						GameBuff.Create(GameStatusEffectType.AttackUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.ATTACK_DOWN) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY)) {
					if (SkillData.SecondaryEffectValue > 0.0f) {
						GameBuff.Create(GameStatusEffectType.AttackDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_UP) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ME | Unit.Relation.TEAM)) {
					if (skillData.SecondaryEffectValue > 0.0f) {
						GameBuff.Create(GameStatusEffectType.MoveUp, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.MOVE_DOWN) {
				if (Unit.IsRelation(Owner, unit, Unit.Relation.ENEMY)) {
					if (SkillData.SecondaryEffectValue > 0.0f) {
						GameBuff.Create(GameStatusEffectType.MoveDown, SkillData.SecondaryEffectValue, 0, Owner, unit, this, flag);
					}
				}
			}
			else if (SkillData.SkillInfo.secondaryEffectType == SkillSecondaryEffect.CP_RECOVERY) {
				continue;
			}
		}
	}
}
