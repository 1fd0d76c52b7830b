/*
 * Heals the owner and teammates it touches. Execute places the skill at the caster and registers
 * it, and UpdateTime unregisters it on the second fixed step. Each collision with the owner or a
 * teammate restores HP by SkillValue through RecoveryHPPercent.
 */
using UnityEngine;

public class ActiveSkillRecovery : ActiveSkill {

    public override void Execute(Unit unit)
    {
        contactList.Clear();
        onActiveSkill       = true;
        skillTimer          = 0;

        transform.position = new Vector3(unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0);
        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3(unit.CenterPosition.x, unit.CenterPosition.y, 0), true);
        SkillManager.AddActiveSkill(this);
    }

    public override void UpdateTime()
    {
        if (onActiveSkill)
        {
            // Unlike the attack skill, this first step ends the active phase without a camera
            // shake.
            if (skillTimer >= 0)
            {
                onActiveSkill   = false;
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

    // 스킬에 충돌시
    public override void OnSkillCollision( Unit unit )
    {
        if( IsTarget( Owner, unit, SkillTargetType.TARGET_ME | SkillTargetType.TARGET_TEAM ) )
        {
            unit.RecoveryHPPercent( Owner, SkillValue, 0.0f );
        }
    }
}
