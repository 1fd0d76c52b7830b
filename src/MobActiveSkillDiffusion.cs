/*
 * Fires timed rings of projectiles around a point. Execute records the target's centre, plays the
 * cast effect and registers with SkillManager. Later UpdateTime calls fire an eight-way volley
 * every 0.1 s until quantity volleys are out, then wait out the skill's lifetime. At that point
 * the skill flags every spawned bullet to die and unregisters.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobActiveSkillDiffusion : MobActiveSkill {
	private string bulletFXName;
	private string hitFXName;

	public int     fireCount;
	
	private List<DiffusionBullet> bulletList = new List<DiffusionBullet>();

	public MobActiveSkillDiffusion() {
	}

	/// <summary>
	/// Setting the owner also picks the bullet flight and hit effect names from its element. Any
	/// other element leaves both fields unchanged, which is null on a fresh instance.
	/// </summary>
	public override Unit Owner {
		get {
			return base.Owner;
		}
		set {
			base.Owner = value;

			if (this.Owner.Element == CharacterElement.FIRE) {
				bulletFXName = "ef_active_diffusion_fire_fly";
				hitFXName    = "ef_active_diffusion_fire_hit";
			}
			else if (this.Owner.Element == CharacterElement.WATER) {
				bulletFXName = "ef_active_diffusion_water_fly";
				hitFXName    = "ef_active_diffusion_water_hit";
			}
			else if (this.Owner.Element == CharacterElement.TREE) {
				bulletFXName = "ef_active_diffusion_tree_fly";
				hitFXName    = "ef_active_diffusion_tree_hit";
			}
			else if (this.Owner.Element == CharacterElement.LIGHT) {
				bulletFXName = "ef_active_diffusion_glow_fly";
				hitFXName    = "ef_active_diffusion_glow_hit";
			}
			else if (this.Owner.Element == CharacterElement.DARK) {
				bulletFXName = "ef_active_diffusion_dark_fly";
				hitFXName    = "ef_active_diffusion_dark_hit";
			}
			else {
			}
		}
	}

	public override void Execute(Unit unit) {
		fireCount = 0;

		this.contactList.Clear();
		this.onActiveSkill = true;
		this.skillTimer    = 0.0f;

		this.transform.position = new Vector3(unit.CenterTransform.position.x, unit.CenterTransform.position.y, 0.0f);
		
		Singleton<FXManager>.Instance.ActivateFX(this.fxName, new Vector3(unit.CenterPosition.x, unit.CenterPosition.y, 0.0f), true);
		SkillManager.AddMobActiveSkill(this);
	}
	
	public override void UpdateTime() {
		if (onActiveSkill) {
			// Volley n is due at n × 0.1 s, and at most one fires per call; with quantity 3,
			// volleys go out at 0, 0.1 and 0.2 s. Fire runs before the count check, so even
			// quantity 0 gives one volley.
			if (skillTimer >= fireCount * 0.1f) {
				Fire();
			}
				
			if (fireCount >= this.SkillData.SkillInfo.quantity) {
				onActiveSkill = false;
			}
		}
		else if (skillTimer >= 1.6f + this.SkillData.SkillInfo.quantity * 0.2f) {
			for (int i = bulletList.Count - 1; i >= 0; i--) {
				bulletList[i].die = true;
			}
			bulletList.Clear();
			
			contactList.Clear();
			SkillManager.RemoveMobActiveSkill(this);
		}
		
		skillTimer += Time.fixedDeltaTime;
	}

	public override void OnSkillCollision(Unit unit) {
	}
	
	public void Fire() {
		for (int i = 0; i < 8; i++) {
			GameObject bulletGO  = (GameObject)Instantiate(ResourceHelper.LoadPrefab("Game/DiffusionBullet"));
			// Directions step 45° around the z axis starting from up, giving eight bullets, each
			// spawned 0.5 units out from the skill's position at speed 5.
			Vector3    direction = Quaternion.AngleAxis(i * 45, Vector3.forward) * Vector3.up;
			
			bulletGO.transform.position = transform.position + direction.normalized * 0.5f;
			
			DiffusionBullet bullet = bulletGO.GetComponent<DiffusionBullet>();
			bullet.direction      = direction;
			bullet.currentSpeed   = 5.0f;
			bullet.Owner          = this.Owner;
			bullet.OwnerSkill     = this;
			bullet.bulletFXName   = this.bulletFXName;
			bullet.hitFXName      = this.hitFXName;
			bullet.Fire();
			
			bulletList.Add(bullet);
		}
		
		++fireCount;
	}
}
