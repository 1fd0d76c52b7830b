/*
 * Runs a one-shot enemy attack. Execute resets contacts and timer, moves the skill to the caster's
 * center, plays the effect and registers with SkillManager. UpdateTime ends the skill over two
 * fixed steps, and each collision with an enemy starts the owner's skill attack and knocks the
 * unit back.
 */
using UnityEngine;

public class ActiveSkillAttack : ActiveSkill {
    public override void Execute(Unit unit)
    {
        contactList.Clear();
        onActiveSkill   = true;
        skillTimer      = 0;
        transform.position = new Vector3( unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0.0f );
        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3( unit.CenterPosition.x, unit.CenterPosition.y, 0.0f ), true);
        SkillManager.AddActiveSkill( this );
    }

    public override void UpdateTime()
    {
        // Both checks pass at once because the timer starts at 0: the first step clears the flag
        // and shakes the camera, and the next step clears contacts and unregisters.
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
                SkillManager.RemoveActiveSkill(this);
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
            unit.Impulse(dir, GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackSpeed), GameMeterData.UserMeterToGameMeter(skillData.SkillInfo.knockbackDistance), Owner);
        }
    }
}
