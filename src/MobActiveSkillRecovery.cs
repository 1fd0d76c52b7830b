/*
 * Instant heal centred on the target: Execute places it, plays the effect and registers it. The
 * first UpdateTime clears the active flag and the next unregisters it, since both timer checks
 * pass from zero.
 */
using UnityEngine;

public class MobActiveSkillRecovery : MobActiveSkill {
	public MobActiveSkillRecovery() {
	}

	public override void Execute(Unit unit) {
		contactList.Clear();
		this.onActiveSkill = true;
		this.skillTimer    = 0.0f;

		this.transform.position = new Vector3(unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0.0f);

		Singleton<FXManager>.Instance.ActivateFX(this.fxName, new Vector3(unit.CenterPosition.x, unit.CenterPosition.y, 0.0f), true);
		SkillManager.AddMobActiveSkill(this);
	}
	
	public override void UpdateTime() {
		if (onActiveSkill) {
			if (skillTimer >= 0.0f) {
				onActiveSkill = false;
			}
		}
		else if (skillTimer >= 0.0f) {
				contactList.Clear();
				SkillManager.RemoveMobActiveSkill(this);
		}
		
		skillTimer += Time.fixedDeltaTime;
	}

	public override void OnSkillCollision(Unit unit) {
		// TARGET_ME | TARGET_TEAM matches the owner and every other unit sharing its UnitType;
		// each gets RecoveryHPPercent with attackRatioValue.
		if (IsTarget(this.Owner, unit, SkillTargetType.TARGET_ME | SkillTargetType.TARGET_TEAM)) {
			unit.RecoveryHPPercent(this.Owner, this.SkillData.attackRatioValue, 0.0f);
		}
	}
}
