/*
 * Fires waves of eight radial bullets from the caster's position. Execute resets state and
 * registers with SkillManager. UpdateTime fires one wave per 0.1 of skill time until quantity
 * waves are out, then waits, and finally marks every bullet dead and unregisters. The owner's
 * element picks the bullet and hit effect names that each bullet receives.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveSkillDiffusion : ActiveSkill {
    private string  bulletFXName;
    private string  hitFXName;
    public  int     fireCount;

    private List<DiffusionBullet>   bulletList = new List<DiffusionBullet>();
    /// <summary>
    /// Elements other than the five listed leave the previous effect names in place.
    /// </summary>
    public override Unit Owner {
        get { return base.Owner; }
        set
        {
            base.Owner = value;
            if( Owner.Element == CharacterElement.FIRE )
            {
                bulletFXName    = "ef_active_diffusion_fire_fly";
                hitFXName       = "ef_active_diffusion_fire_hit";
            }
            else
            if( Owner.Element == CharacterElement.WATER )
            {
                bulletFXName    = "ef_active_diffusion_water_fly";
                hitFXName       = "ef_active_diffusion_water_hit";
            }
            else
            if( Owner.Element == CharacterElement.TREE )
            {
                bulletFXName    = "ef_active_diffusion_tree_fly";
                hitFXName       = "ef_active_diffusion_tree_hit";
            }
            else
            if( Owner.Element == CharacterElement.LIGHT )
            {
                bulletFXName    = "ef_active_diffusion_glow_fly";
                hitFXName       = "ef_active_diffusion_glow_hit";
            }
            else
            if( Owner.Element == CharacterElement.DARK )
            {
                bulletFXName    = "ef_active_diffusion_dark_fly";
                hitFXName       = "ef_active_diffusion_dark_hit";
            }
            else
            {

            }
        }
    }
    public override void Execute(Unit unit)
    {
        fireCount   = 0;
        contactList.Clear();
        onActiveSkill       = true;
        skillTimer          = 0;
        transform.position  = new Vector3(unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0);
        Singleton<FXManager>.Instance.ActivateFX(fxName, new Vector3(unit.CenterPosition.x, unit.CenterPosition.y, 0), true);
        SkillManager.AddActiveSkill(this);
    }

    public override void UpdateTime()
    {
        if (onActiveSkill)
        {
            // At most one wave fires per step. Firing is checked before the count, so one wave
            // fires even when quantity is 0 or less. With quantity 3, waves go at about 0, 0.1 and
            // 0.2 on the skill timer.
            if(skillTimer >= fireCount * 0.1f)
            {
                Fire();
            }
            if( fireCount >= SkillData.SkillInfo.quantity )
            {
                onActiveSkill   = false;
            }
        }
        else
        {
            // Lifetime grows with the wave count: quantity 3 gives 1.6 + 0.6 = 2.2 of skill time
            // from Execute.
            if (skillTimer >= 1.6f + SkillData.SkillInfo.quantity * 0.2f)
            {
                for( int i = bulletList.Count - 1; i >= 0; i-- )
                {
                    // Bullets are flagged rather than destroyed here, and the list is emptied
                    // afterwards.
                    bulletList[i].die   = true;
                }
                bulletList.Clear();
                contactList.Clear();
                SkillManager.RemoveActiveSkill(this);
            }
        }
        skillTimer += Time.fixedDeltaTime;
    }

    public override void OnSkillCollision(Unit unit)
    {
    }

    public void Fire()
    {
        for (int i = 0; i < 8; i++)
        {
            GameObject temp = GameObject.Instantiate(ResourceHelper.LoadPrefab("Game/DiffusionBullet")) as GameObject;

            // Rotating up by i*45 degrees about z spaces the eight directions evenly: i = 0 points
            // up and i = 2 points left.
            Vector3 debXDir = Quaternion.AngleAxis(i * 45, Vector3.forward) * Vector3.up;

            // Spawns each bullet half a unit out along its direction before giving it a speed of
            // 5.
            temp.transform.position = transform.position + (debXDir.normalized * 0.5f);

            DiffusionBullet bullet = temp.GetComponent<DiffusionBullet>();
            bullet.direction        = debXDir;
            bullet.currentSpeed     = 5f;
            bullet.Owner            = Owner;
            bullet.OwnerSkill       = this;
            bullet.bulletFXName     = bulletFXName;
            bullet.hitFXName        = hitFXName;
            bullet.Fire();
            bulletList.Add(bullet);
        }
        // fireCount counts waves, not bullets, and sets the next firing time.
        fireCount++;
    }
}
