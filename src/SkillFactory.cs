/*
 * Builds skill objects from exported data, with one Create overload per data type. Each overload
 * returns null for null data; otherwise it makes a GameObject carrying the matching component,
 * sets Owner and then SkillData, and returns the component. Null also comes back when the
 * component cannot be found on the object.
 */
using UnityEngine;

public static class SkillFactory {
	public static ActiveSkill Create(Unit owner, ExActiveSkill exActiveSkillData) {
		ActiveSkill acticeSkill = null;
		if (exActiveSkillData != null && exActiveSkillData.SkillInfo.type != ActiveSkillType.NONE) {
			// The concrete class is chosen by name: the enum's string value is resolved with
			// Type.GetType, which returns null when no type of that name is found. Each enum
			// value's string must therefore name an existing ActiveSkill subclass.
			string typeName = StringValue.GetString(exActiveSkillData.SkillInfo.type);
			System.Type type = System.Type.GetType(typeName);

			GameObject SkillObject = ResourceHelper.CreateGameObject("Active Skill", type);
			acticeSkill  = SkillObject.GetComponent<ActiveSkill>();
			if (acticeSkill != null) {
				// Owner is set first, so the object is already parented under its unit when the
				// data is assigned.
				acticeSkill.Owner     = owner;
				acticeSkill.SkillData = exActiveSkillData;
			}
		}
		return acticeSkill;
	}
	
	public static AbilitySkill Create(Unit owner, ExAbilitySkill exAbilitySkill) {
		AbilitySkill abilitySkill = null;
		if (exAbilitySkill != null) {
			GameObject SkillObject = ResourceHelper.CreateGameObject("Ability Skill", typeof(AbilitySkill));
			abilitySkill  = SkillObject.GetComponent<AbilitySkill>();
			if (abilitySkill != null) {
				abilitySkill.Owner     = owner;
				abilitySkill.SkillData = exAbilitySkill;
			}
		}
		return abilitySkill;
	}
	
	public static UltimateSkill Create(Unit owner, ExUltimateSkill exUltimateSkillData) {
		UltimateSkill ultimateSkill = null;
		if (exUltimateSkillData != null) {
			// Unlike the other overloads, the ultimate skill is instantiated from a prefab path
			// rather than created from a type.
			GameObject SkillObject = ResourceHelper.Instantiate("Skill/UltimateSkill/UltimateSkill", "Ultimate Skill");
			ultimateSkill  = SkillObject.GetComponent<UltimateSkill>();
			if (ultimateSkill != null) {
				ultimateSkill.Owner     = owner;
				ultimateSkill.SkillData = exUltimateSkillData;
			}
		}
		return ultimateSkill;
	}

	public static MobActiveSkill Create(Unit owner, ExMobActiveSkill exActiveSkillData) {
		MobActiveSkill acticeSkill = null;
		// Mob active skills resolve their subclass the same way, from the string of
		// MobActiveSkillType; None or null data yields null.
		if (exActiveSkillData != null && exActiveSkillData.SkillInfo.type != MobActiveSkillType.None) {
			string typeName = StringValue.GetString(exActiveSkillData.SkillInfo.type);
			System.Type type = System.Type.GetType(typeName);
			
			GameObject SkillObject = ResourceHelper.CreateGameObject("Mob Active Skill", type);
			acticeSkill  = SkillObject.GetComponent<MobActiveSkill>();
			if (acticeSkill != null) {
				acticeSkill.Owner     = owner;
				acticeSkill.SkillData = exActiveSkillData;
			}
		}
		return acticeSkill;
	}
	
	public static MobUltimateSkill Create(Unit owner, ExMobUltimateSkill exUltimateSkillData) {
		MobUltimateSkill ultimateSkill = null;
		if (exUltimateSkillData != null) {
			// Mob ultimate skills always use MobUltimateSkill itself; its SkillData setter copies
			// the effect name and attack ratio.
			GameObject skillObject = ResourceHelper.CreateGameObject("Mob Ultimate Skill", typeof(MobUltimateSkill));
			ultimateSkill  = skillObject.GetComponent<MobUltimateSkill>();
			if (ultimateSkill != null) {
				ultimateSkill.Owner     = owner;
				ultimateSkill.SkillData = exUltimateSkillData;
			}
		}
		return ultimateSkill;
	}
	
	public static MobAbilitySkill Create(Unit owner, ExMobAbilitySkill exMobAbilitySkill) {
		MobAbilitySkill mobAbilitySkill = null;
		if (exMobAbilitySkill != null) {
			// Mob ability skills get the same object name as player ability skills, with the
			// MobAbilitySkill component.
			GameObject SkillObject = ResourceHelper.CreateGameObject("Ability Skill", typeof(MobAbilitySkill));
			mobAbilitySkill  = SkillObject.GetComponent<MobAbilitySkill>();
			if (mobAbilitySkill != null) {
				mobAbilitySkill.Owner     = owner;
				mobAbilitySkill.SkillData = exMobAbilitySkill;
			}
		}
		return mobAbilitySkill;
	}
	
	public static EmblemSkill Create(Unit owner, ExEmblemData exEmblemSkillData) {
		EmblemSkill emblemSkill = null;
		if (exEmblemSkillData != null) {
			// Emblem skills follow the same pattern with a fixed EmblemSkill component.
			GameObject SkillObject = ResourceHelper.CreateGameObject("Emblem Skill", typeof(EmblemSkill));
			emblemSkill = SkillObject.GetComponent<EmblemSkill>();
			if (emblemSkill != null) {
				emblemSkill.Owner     = owner;
				emblemSkill.SkillData = exEmblemSkillData;
			}
		}
		return emblemSkill;
	}
}
