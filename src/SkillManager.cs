/*
 * Keeps four static registries of skills currently in play (player active, player ultimate, mob
 * active and mob ultimate) and runs per-step hit detection for them against a unit list. Skills
 * join through the Add methods, which ignore duplicates, and leave through the Remove methods,
 * sometimes from their own UpdateTime in the middle of a collision pass. Each CheckForCollision
 * method walks its registry, tests living units against skills still in their active phase, then
 * advances every listed skill's timer. The Get*Uid helpers build integer ids by placing a skill id
 * and a two-digit slot under a per-category prefix.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public static class SkillManager
{
    [SerializeField]
    static private List<ActiveSkill> activeSkillList = new List<ActiveSkill>();
    [SerializeField]
    static private List<UltimateSkill> ultimateSkillList = new List<UltimateSkill>();

    [SerializeField]
    static private List<MobActiveSkill> mobActiveSkillList = new List<MobActiveSkill>();
    [SerializeField]
    static private List<MobUltimateSkill> mobUltimateSkillList = new List<MobUltimateSkill>();

    /// <summary>
    /// Empties all four registries without notifying the skills, so any skill cleared here stops
    /// receiving collision checks and timer updates from this class until it is added again.
    /// </summary>
    static public void Reset()
    {
        activeSkillList.Clear();
        ultimateSkillList.Clear();

        mobActiveSkillList.Clear();
        mobUltimateSkillList.Clear();
    }

	static public int GetActiveSkillCount()
	{
		return activeSkillList.Count;
	}
	
	static public int GetUltimateSkillCount()
	{
		return ultimateSkillList.Count;
	}

	static public int GetMobActiveSkillCount()
	{
		return mobActiveSkillList.Count;
	}
	
	static public int GetMobUltimateSkillCount()
	{
		return mobUltimateSkillList.Count;
	}

    /// <summary>
    /// Registration is idempotent: the Contains guard keeps a skill from being listed twice, which
    /// would make each pass test it twice and advance its timer twice.
    /// </summary>
    static public void AddActiveSkill(ActiveSkill activeSkill)
    {
        if (false == activeSkillList.Contains(activeSkill))
        {
            activeSkillList.Add(activeSkill);
        }
    }

    /// <summary>
    /// Removing a skill that is not listed does nothing, since List.Remove just returns false.
    /// </summary>
    static public void RemoveActiveSkill(ActiveSkill activeSkill)
    {
        activeSkillList.Remove(activeSkill);
    }

    static public void AddUltimateSkill(UltimateSkill ultimateSkill)
    {
        if (false == ultimateSkillList.Contains(ultimateSkill))
        {
            ultimateSkillList.Add(ultimateSkill);
        }
    }

    static public void RemoveUltimateSkill(UltimateSkill ultimateSkill)
    {
        ultimateSkillList.Remove(ultimateSkill);
    }

    static public void AddMobActiveSkill(MobActiveSkill mobActiveSkill)
    {
        if (false == mobActiveSkillList.Contains(mobActiveSkill))
        {
            mobActiveSkillList.Add(mobActiveSkill);
        }
    }

    static public void RemoveMobActiveSkill(MobActiveSkill mobActiveSkill)
    {
        mobActiveSkillList.Remove(mobActiveSkill);
    }

    static public void AddMobUltimateSkill(MobUltimateSkill mobUltimateSkill)
    {
        if (false == mobUltimateSkillList.Contains(mobUltimateSkill))
        {
            mobUltimateSkillList.Add(mobUltimateSkill);
        }
    }

    static public void RemoveMobUltimateSkill(MobUltimateSkill mobUltimateSkill)
    {
        mobUltimateSkillList.Remove(mobUltimateSkill);
    }

    /// <summary>
    /// Returns true when at least one new hit landed during this pass. The loop runs from the last
    /// index down, so removing the current entry during the pass does not shift entries that are
    /// still to be visited.
    /// </summary>
    static public bool CheckForCollisionActiveSkill(List<Unit> unitList)
    {
        bool result = false;
        Unit              unit             = null;
        ActiveSkill       activeSkill      = null;
        List<Unit>        contactList      = null;
		
        for (int indexSkill = activeSkillList.Count - 1; indexSkill >= 0; --indexSkill)
        {
            activeSkill = activeSkillList[indexSkill];
			
            contactList = activeSkill.ContactList;
			
            if(activeSkill.onActiveSkill)
			{
	            for (int indexUnit = 0; indexUnit < unitList.Count; ++indexUnit)
	            {
	                unit = unitList[indexUnit];
	
	                // A unit is hit at most once per skill activation: dead units are skipped, and
	                // the unit is recorded in the contact list before OnSkillCollision runs.
	                if(unit.IsAlive && activeSkill.IsCollision(unit) && false == contactList.Contains(unit))
	                {
	                    contactList.Add(unit);
						activeSkill.OnSkillCollision(unit);
	                    result = true;
	                }
	            }
			}
			
			// Every listed skill has its timer advanced, whether or not it is still in its active
			// phase.
			activeSkill.UpdateTime();
        }
		
        return result;
    }

    /// <summary>
    /// Unlike the active-skill pass, this one leaves contact bookkeeping to
    /// UltimateSkill.OnSkillCollision, which adds the unit itself and also filters by timing and
    /// relation. UltimateSkill.UpdateTime can remove the skill from ultimateSkillList once its
    /// total time has passed, and counting down keeps that removal from disturbing the loop.
    /// </summary>
    static public bool CheckForCollisionUltimateSkill(List<Unit> unitList)
    {
        bool result = false;
        Unit              unit             = null;
        UltimateSkill     ultimateSkill    = null;
        List<Unit>        contactList      = null;
		
        for (int indexSkill = ultimateSkillList.Count - 1; indexSkill >= 0; --indexSkill)
        {
            ultimateSkill = ultimateSkillList[indexSkill];
			
            contactList = ultimateSkill.ContactList;
			
            if(ultimateSkill.onActiveSkill)
			{
	            for (int indexUnit = 0; indexUnit < unitList.Count; ++indexUnit)
	            {
	                unit = unitList[indexUnit];
	
	                if(unit.IsAlive && ultimateSkill.IsCollision(unit) && false == contactList.Contains(unit))
	                {
                        ultimateSkill.OnSkillCollision(unit);
	                }
	            }
			}
			
			ultimateSkill.UpdateTime();
        }

        return result;
    }

    /// <summary>
    /// Follows the same flow as CheckForCollisionActiveSkill, applied to mob active skills.
    /// </summary>
    static public bool CheckForCollisionMobActiveSkill(List<Unit> unitList)
    {
        bool result = false;
        Unit              unit             = null;
        MobActiveSkill    activeSkill      = null;
        List<Unit>        contactList      = null;
		
        for (int indexSkill = mobActiveSkillList.Count - 1; indexSkill >= 0; --indexSkill)
        {
            activeSkill = mobActiveSkillList[indexSkill];
			
            contactList = activeSkill.ContactList;
			
            if(activeSkill.onActiveSkill)
			{
	            for (int indexUnit = 0; indexUnit < unitList.Count; ++indexUnit)
	            {
	                unit = unitList[indexUnit];
	
	                if(unit.IsAlive && activeSkill.IsCollision(unit) && false == contactList.Contains(unit))
	                {
	                    contactList.Add(unit);
						activeSkill.OnSkillCollision(unit);
	                    result = true;
	                }
	            }
			}
			
			activeSkill.UpdateTime();
        }
		
        return result;
    }

    /// <summary>
    /// Follows the same flow as CheckForCollisionUltimateSkill for mob ultimate skills; the contact
    /// list is not updated here.
    /// </summary>
    static public bool CheckForCollisionMobUltimateSkill(List<Unit> unitList)
    {
        bool result = false;
        Unit              unit             = null;
        MobUltimateSkill  ultimateSkill    = null;
        List<Unit>        contactList      = null;
		
        for (int indexSkill = mobUltimateSkillList.Count - 1; indexSkill >= 0; --indexSkill)
        {
            ultimateSkill = mobUltimateSkillList[indexSkill];
			
            contactList = ultimateSkill.ContactList;
			
            if(ultimateSkill.onActiveSkill)
			{
	            for (int indexUnit = 0; indexUnit < unitList.Count; ++indexUnit)
	            {
	                unit = unitList[indexUnit];
	
	                if(unit.IsAlive && ultimateSkill.IsCollision(unit) && false == contactList.Contains(unit))
	                {
                        ultimateSkill.OnSkillCollision(unit);
	                }
	            }
			}
			
			ultimateSkill.UpdateTime();
        }
		
        return result;
    }

    /// <summary>
    /// A uid is a category prefix plus id times 100 plus a two-digit slot; for example, id 42 gives
    /// 10004201. Uids stay distinct across categories as long as id*100 + slot stays below
    /// 10,000,000.
    /// </summary>
    static public int GetActiveSkillUid(int id)
    {
        return (10000000 + id * 100) + 1;
    }

    static public int GetUltimateSkillUid(int id, int level)
    {
        // The level fills the last two digits: id 42 at level 3 gives 20004203. It stays inside
        // its slot only for levels 0 to 99.
        return (20000000 + id * 100) + level;
    }

    static public int GetAbilitySkillUid (int id)
    {
        return (40000000 + id * 100) + 1;
    }

    static public int GetMobActiveSkillUid(int id)
    {
        return (60000000 + id * 100) + 1;
    }

    static public int GetMobUltimateSkillUid(int id)
    {
        return (70000000 + id * 100) + 1;
    }

	static public int GetMobAbilitySkillUid (int id)
	{
		return (80000000 + id * 100) + 1;
	}
}
