/*
 * Represents one buff or debuff as its own GameObject, parented under the affected unit. Create
 * builds the object, names it from nameDic with the target and status values, and fills in type,
 * values and turn. Attach then links owner, target and source skill and hands the buff to the
 * target's AddBuff coroutine. Apply folds the buff into a UnitState by adding its status value to
 * the matching field. Kill unlinks the buff from its skill, starts removal from the target and
 * destroys the object. A saved buff is rebuilt through the save-data overload.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameBuff : MonoBehaviour
{
    [SerializeField]
    private GameStatusEffectType    type;
    [SerializeField]
    private Unit                    owner;
    [SerializeField]
    private Unit                    target;
    [SerializeField]
    private Skill                   ownerSkill;
    public  int                     turn;
    /// <summary>
    /// statusValue is the amount that Apply adds; targetValue selects which element, job, team or
    /// skill that amount applies to.
    /// </summary>
    public  int                     statusValue;
    public  int                     targetValue;

    /// <summary>
    /// Format strings take the target value as {0} and the status value as {1}. A type missing from
    /// this table produces a buff named None.
    /// </summary>
    public static Dictionary<GameStatusEffectType,string> nameDic = new Dictionary<GameStatusEffectType, string>()
    {
        { GameStatusEffectType.None                     , "Buff None" },
        { GameStatusEffectType.AttackUp                 , "Buff Attack ({0}), ({1})" },
        { GameStatusEffectType.AttackDown               , "Debuff Attack ({0}), ({1})" },
        { GameStatusEffectType.HpUp                     , "Buff HP ({0}), ({1})" },
        { GameStatusEffectType.HpDown                   , "Debuff HP ({0}), ({1})" },
        { GameStatusEffectType.MoveUp                   , "Buff Move ({0}), ({1})" },
        { GameStatusEffectType.MoveDown                 , "Debuff Move ({0}), ({1})" },
        { GameStatusEffectType.BackAttackUp             , "Buff Back Attack ({0}), ({1})" },
        { GameStatusEffectType.ElementAttackUp          , "Buff Element Attack ({0}), ({1})" },
        { GameStatusEffectType.ElementDefenseUp         , "Buff Element Defense ({0}), ({1})" },
        { GameStatusEffectType.JobAttackUp              , "Buff Job Attack ({0}), ({1})" },
        { GameStatusEffectType.JobDefenseUp             , "Buff Job Defense ({0}), ({1})" },
        { GameStatusEffectType.TeamAttackUp             , "Buff Team Attack ({0}), ({1})" },
        { GameStatusEffectType.TeamDefenseUp            , "Buff Defense ({0}), ({1})" },
        { GameStatusEffectType.SpBonusHit               , "Buff SP Bonus Hit ({0}), ({1})" },
        { GameStatusEffectType.SpBonusKill              , "Buff SP Bonus Kill ({0}), ({1})" },
        { GameStatusEffectType.SpBonusRound             , "Buff SP Bonus Round ({0}), ({1})" },
        { GameStatusEffectType.SpBonusTurn              , "Buff SP Bonus Turn ({0}), ({1})" },
        { GameStatusEffectType.AntiSkill                , "Buff Anti Skill ({0}), ({1})" },
        { GameStatusEffectType.DamageFixed              , "Debuff Damage ({0}), ({1})" },
        { GameStatusEffectType.Silence                  , "Debuff Silence ({0}), ({1})" },
    };

    public GameStatusEffectType Type
    {
        get { return type; }
        set { type = value; }
    }
    public Unit Owner
    {
        get { return owner; }
        set { owner = value; }
    }
    public Unit Target
    {
        get { return target; }
        set { target = value; }
    }
    public Skill OwnerSkill
    {
        get { return ownerSkill; }
        set { ownerSkill = value; }
    }

    public virtual void Attach(Unit owner, Unit target, Skill ownerSkill = null, bool immediately = true)
    {
        Owner       = owner;
        Target      = target;
        OwnerSkill  = ownerSkill;
        // Parenting makes the buff's GameObject follow the target, and Unity destroys it along
        // with the target.
        transform.parent = Target.transform;
        // The coroutine runs on this buff's own MonoBehaviour, not on the target's.
        StartCoroutine(target.AddBuff(this, immediately));
    }

    public virtual void Dettach(Unit target)
    {
        StartCoroutine(target.RemoveBuff(this));
    }

    /// <summary>
    /// Each check is separate, but Type matches only one of them, so a call changes a single field
    /// of bonusState. Several buffs add up when each is applied to the same state.
    /// </summary>
    public virtual void Apply(UnitState bonusState)
    {
        if( Type == GameStatusEffectType.AttackUp )
        {
            bonusState.attackBonusPercent += statusValue;
        }
        if (Type == GameStatusEffectType.AttackDown)
        {
            bonusState.attackPenaltyPercent += statusValue;
        }
        if (Type == GameStatusEffectType.BackAttackUp)
        {
            bonusState.backAttackBonus += statusValue;
        }
        if (Type == GameStatusEffectType.HpUp)
        {
            bonusState.hpMaxPercent += statusValue;
        }
        if (Type == GameStatusEffectType.HpDown)
        {
            // HpDown subtracts from the same percentage that HpUp adds to, so an up of 20 and a
            // down of 20 cancel out.
            bonusState.hpMaxPercent -= statusValue;
        }
        if (Type == GameStatusEffectType.DamageFixed)
        {
            bonusState.hpDamageFixed += statusValue;
        }
        if (Type == GameStatusEffectType.MoveUp)
        {
            bonusState.movementPowerBonus += statusValue;
        }
        if (Type == GameStatusEffectType.MoveDown)
        {
            bonusState.movementPowerPenalty += statusValue;
        }
        if( Type == GameStatusEffectType.ElementAttackUp)
        {
            // targetValue is 1-based here: a target of 1 writes index 0, so it must be at least 1.
            // The emblem and mob ability skills create these buffs only when their target is
            // positive.
            bonusState.ElementAttackBonus[targetValue - 1] += statusValue;
        }
        if( Type == GameStatusEffectType.ElementDefenseUp )
        {
            bonusState.ElementDefenseBonus[targetValue - 1] += statusValue;
        }
        if( Type == GameStatusEffectType.JobAttackUp )
        {
            bonusState.JobAttackBonus[targetValue - 1] += statusValue;
        }
        if( Type == GameStatusEffectType.JobDefenseUp )
        {
            bonusState.JobDefenseBonus[targetValue - 1] += statusValue;
        }
        if( Type == GameStatusEffectType.TeamAttackUp )
        {
            // Team bonuses live in a dictionary keyed by team value. The first buff for a team
            // creates the entry, and later ones add to it.
            if( bonusState.TeamAttackBonus.ContainsKey( targetValue ) )
            {
                bonusState.TeamAttackBonus[targetValue] += statusValue;
            }
            else
            {
                bonusState.TeamAttackBonus[targetValue] = statusValue;
            }
        }
        if( Type == GameStatusEffectType.TeamDefenseUp )
        {
            if( bonusState.TeamDefenseBonus.ContainsKey( targetValue ) )
            {
                bonusState.TeamDefenseBonus[targetValue] += statusValue;
            }
            else
            {
                bonusState.TeamDefenseBonus[targetValue] = statusValue;
            }
        }
        if( Type == GameStatusEffectType.SpBonusKill )
        {
            bonusState.spBonusKill += statusValue;
        }
        if( Type == GameStatusEffectType.SpBonusRound )
        {
            bonusState.spBonusRound += statusValue;
        }
        if( Type == GameStatusEffectType.SpBonusTurn )
        {
            bonusState.spBonusTurn += statusValue;
        }
        if( Type == GameStatusEffectType.SpBonusHit )
        {
            bonusState.spBonusThreeHit += statusValue;
        }
        // Anti-skill stores targetValue only once. A second buff with the same target adds
        // nothing, and statusValue is ignored.
        if( Type == GameStatusEffectType.AntiSkill && bonusState.AntiSkillList.Contains(targetValue) == false)
        {
            bonusState.AntiSkillList.Add(targetValue);
        }
        if( Type == GameStatusEffectType.Silence )
        {
            // Silence is a flag, so several silences count as one.
            bonusState.silence = true;
        }
    }

    static public GameBuff  Create(string name)
    {
        return Create(name, 0);
    }
    /// <summary>
    /// Makes a bare GameObject carrying a GameBuff with the given name. Type and values stay at
    /// their defaults until the caller sets them.
    /// </summary>
    static public GameBuff  Create(string name, int turn)
    {
        GameObject go = new GameObject(name, typeof(GameBuff));
        GameBuff   buff = go.GetComponent<GameBuff>();
        buff.turn = turn;
        return buff;
    }

    static public GameBuff Create(GameStatusEffectType effectType, int statusValue, int targetValue, Unit owner, Unit target, Skill skill, int turn = 0)
    {
        string name;
        if(nameDic.TryGetValue( effectType, out name ))
        {
            // Example: ElementAttackUp with target 2 and status 15 gives "Buff Element Attack (2),
            // (15)".
            name = string.Format(name, targetValue, statusValue );
        }
        else
        {
            name = "None";
        }
        GameBuff buff = GameBuff.Create(name);
        // Fields are set before Attach, so the buff handed to AddBuff already carries its type,
        // values and turn.
        if (buff)
        {
            buff.Type           = effectType;
            buff.turn           = turn;
            buff.statusValue    = statusValue;
            buff.targetValue    = targetValue;
            buff.Attach(owner, target, skill);
        }
        return buff;
    }

    static public GameBuff Create( GameBuffSaveData saveData )
    {
        Unit   owner           = EntityManager.GetUnitByUid( saveData.ownerId );
        Unit   target          = EntityManager.GetUnitByUid( saveData.targetId );
        Skill  skill;

        // User owners resolve to their ultimate skill whatever skillId was saved; other owners
        // look the skill up by skillId.
        if( owner.IsUser )
        {
            skill              = owner.GetUltimateSkill();
        }
        else
        {
            skill              = owner.GetMobUltimateSkillById( saveData.skillId );
        }

        return GameBuff.Create( saveData.type, saveData.statusValue, saveData.targetValue, owner, target, skill, saveData.turn );
    }

    public void Kill()
    {
        // Unity's object test, so a destroyed or missing skill is skipped.
        if( OwnerSkill )
        {
            OwnerSkill.RemoveBuff( this );
        }
        Dettach( Target );
        Destroy( gameObject );
    }
}
