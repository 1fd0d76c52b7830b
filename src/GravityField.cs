/*
 * Skill object that slows enemy units entering it and scales itself and its particle effect to a
 * requested size. Awake spawns the effect prefab under targetObject and records the particle start
 * size, so SetSize scales from that baseline. prefab and targetObject must both be assigned before
 * Awake.
 */
using UnityEngine;

public class GravityField : SkillObject {

	
	public GameObject prefab = null;
	public GameObject targetObject = null;
	
	public float defaultParticleScale = 0;
	public GameObject fx;

	protected override void Awake()
	{
		base.Awake();
		this.skillObjectType = SkillObject.SkillObjectType.Ability;
		fx = GameObject.Instantiate(prefab) as GameObject;
		fx.transform.parent = targetObject.transform;
		fx.transform.SetLocalPosition(0, 0, 0);
		
		ParticleSystem particle = fx.GetComponentInChildren<ParticleSystem>(); 
		defaultParticleScale = particle.startSize;
	}
	
	public override void FromJson(string json)
	{
		throw new System.NotSupportedException();
	}
	
	public override string ToJson()
	{
		throw new System.NotSupportedException();
	}
	
	public override void UpdateMove()
	{
	}
	
	public override void UpdateTurn()
	{
	}
	
	/// <summary>
	/// Only attackers that are enemies of the owner are slowed, once, as they enter; staying and
	/// leaving do nothing.
	/// </summary>
	public override void OnUnitCollisionEnter(Unit unit)
	{
		if (unit.Attacker && Unit.IsEnemyRelationship(Owner, unit)) {
			unit.ReduceMovement();
		}
	}
	
	public override void OnUnitCollisionStay(Unit unit)
	{
	}

	public override void OnUnitCollisionExit(Unit unit)
	{
	}
	
	/// <summary>
	/// Converts size from user meters to game meters, then divides by defaultSize and by the
	/// parent's scale so the world size matches: Radius 2, defaultSize 1 and parent scale 2 give a
	/// local scale of 1. The particle start size is multiplied by the same factor.
	/// </summary>
	public void SetSize(float size, float parentScale)
	{
		Radius = GameMeterData.UserMeterToGameMeter(size);

		float scale = Radius / defaultSize.MeterGame / parentScale;
		this.transform.localScale = new Vector3(scale, scale, 1);
		ParticleSystem particle = fx.GetComponentInChildren<ParticleSystem>(); 
		particle.startSize = defaultParticleScale * scale;
	}

}
