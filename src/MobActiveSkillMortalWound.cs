/*
 * Short-lived wound attack centred on the target: Execute positions it, plays the effect and
 * registers it. Both timer checks pass from zero, so the first UpdateTime ends the active phase
 * with a camera shake and the next one unregisters it.
 */
using UnityEngine;

public class MobActiveSkillMortalWound : MobActiveSkill {
	public MobActiveSkillMortalWound() {
	}

	public override void Execute(Unit unit) {
		this.contactList.Clear();
		this.onActiveSkill = true;
		this.skillTimer    = 0.0f;

		transform.position = new Vector3(unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0.0f);
		
		Singleton<FXManager>.Instance.ActivateFX(this.fxName, new Vector3(unit.CenterPosition.x, unit.CenterPosition.y, 0.0f), true);
		SkillManager.AddMobActiveSkill(this);
	}
	
	public override void UpdateTime() {
		if (onActiveSkill) {
			if (skillTimer >= 0.0f) {
				onActiveSkill = false;
				
				CameraExtension.Shake(0.5f, 0.1f, 0.06f);
			}
		}
		else if (skillTimer >= 0.0f) {
			contactList.Clear();
			SkillManager.RemoveMobActiveSkill(this);
		}
		
		skillTimer += Time.fixedDeltaTime;
	}

	public override void OnSkillCollision(Unit unit) {
		// Only units of a different UnitType receive the fixed-damage buff, which is sized by
		// attackRatioValue.
		if (IsTarget(this.Owner, unit, SkillTargetType.TARGET_ENEMY)) {
			GameBuff.Create(GameStatusEffectType.DamageFixed, this.SkillData.attackRatioValue, 0, this.Owner, unit, this, 4);
		}
	}
}
