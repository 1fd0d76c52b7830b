/*
 * Monster version of the one-shot attack. Execute places the skill at the caster, plays the effect
 * and registers it in SkillManager's mob list. UpdateTime shakes the camera on the first fixed
 * step and unregisters on the second. Each enemy hit starts the owner's skill attack and knocks
 * the unit back.
 */
using UnityEngine;

public class MobActiveSkillAttack : MobActiveSkill {
    public override void Execute(Unit unit)
    {
        contactList.Clear();
        onActiveSkill       = true;
        skillTimer          = 0;
        transform.position  = new Vector3( unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0.0f );
        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3( unit.CenterPosition.x, unit.CenterPosition.y, 0.0f ), true);
        SkillManager.AddMobActiveSkill( this );
    }

    public override void UpdateTime()
    {
        if (onActiveSkill)
        {
            if (skillTimer >= 0)
            {
                onActiveSkill = false;
                CameraExtension.Shake(0.5f, 0.1f, 0.06f);
            }
        }
        else
        {
            if (skillTimer >= 0)
            {
                contactList.Clear();
                SkillManager.RemoveMobActiveSkill(this);
            }
        }
        skillTimer += Time.fixedDeltaTime;
    }

    public override void OnSkillCollision(Unit unit)
    {
        if( IsTarget( Owner, unit, SkillTargetType.TARGET_ENEMY ) )
        {
            StartCoroutine(Owner.SkillAttack(unit, this));
            Vector3 dir = GetKnockbackDirection(Owner, unit, skillData.SkillInfo.knockbackDirectionType);
            // Knockback speed and distance are converted from user meters to game meters before
            // Impulse.
            unit.Impulse(dir, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
        }
    }
}
