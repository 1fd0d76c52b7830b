/*
 * Base for skill-spawned entities: each registers with EntityManager in Awake and unregisters in
 * OnDestroy, and holds the turn counter, owner and contact state that subclasses drive. Subclasses
 * must supply movement, turn and collision handlers; Fire does nothing and Bomb returns false
 * unless overridden.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SkillObject : Entity
{
    public enum SkillObjectType
    {
        Active = 1,
        Ability
    };

    public SkillObjectType skillObjectType;
    public GameMeterData defaultSize;
    public bool die = false;

    public int skillUid;
    public int skillType;
    /// <summary>
    /// Stays -1 until SetTurn is called; LandMine counts it down from 3 and detonates at zero or
    /// below.
    /// </summary>
    public int currentTurn = -1;
    public float currentSpeed = 0;
    public List<Unit> contactUnitList = new List<Unit>();
    public Vector3 direction = Vector3.zero;

    public Unit Owner { get; set; }
    public Skill OwnerSkill { get; set; }

    protected override void Awake()
    {
        base.Awake();
        EntityManager.AddSkillObject(this);
    }

    protected override void OnDestroy()
    {
        EntityManager.RemoveSkillObject(this);
        base.OnDestroy();
    }

    public virtual void SetTurn(int turn)
    {
        currentTurn = turn;
    }

    public virtual void Fire()
    {
    }

    public virtual bool Bomb()
    {
        return false;
    }

    public abstract void UpdateMove();
    public abstract void UpdateTurn();
    public abstract void OnUnitCollisionEnter(Unit unit);
    public abstract void OnUnitCollisionStay(Unit unit);
    public abstract void OnUnitCollisionExit(Unit unit);
}
