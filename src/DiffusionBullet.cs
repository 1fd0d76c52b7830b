/*
 * A skill projectile that moves in a straight line and, when it touches a unit the owner skill
 * counts as an enemy, works out skill damage in a coroutine, applies it, marks itself dead and
 * plays a hit effect. Its radius and damage come from active skill data. Fire attaches a
 * travelling effect that OnDestroy kills.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class DiffusionBullet : SkillObject
{
    public GameMeterData bombSize;

    private FXData fx;
    /// <summary>使用的FX名称</summary>
    public string bulletFXName;
    /// <summary>爆炸时的FX名称</summary>
    public string hitFXName;
    /// <summary>炸弹伤害</summary>
    public int damage = 1000;
    protected override void Awake()
    {
        base.Awake();
        skillObjectType = SkillObjectType.Active;
    }
    protected override void OnDestroy()
    {
        if (fx != null)
        {
            fx.Kill();
        }
        // Cleared so no later code reaches an effect that has already been killed.
        fx = null;
        base.OnDestroy();
    }
    public override void FromJson(string json)
    {
    }
    public override string ToJson()
    {
        JObject json = new JObject();
        return Newtonsoft.Json.JsonConvert.SerializeObject(json);
    }
    public void FromActiveSkillData(ExMobActiveSkill mobActiveSkillData)
    {
        skillUid = mobActiveSkillData.Uid;
        skillType = (int)mobActiveSkillData.SkillInfo.type;
        SetSize(mobActiveSkillData.SkillInfo.size.MeterGame);
        SetDamage(mobActiveSkillData.attackRatioValue);//伤害值为攻击比例 1w为100% 所以要除10000
        // The bullet starts with three turns.
        SetTurn(3);
    }
    /// <param name="damage">伤害值为攻击比例 1w为100% 所以要除10000</param>
    public void SetDamage(int damage)
    {
        this.damage = damage;
    }

    public void SetSize(float size)
    {
        Radius = size;
        // Scale is relative to defaultSize: a size of 2 with a default of 1 gives scale (2, 2, 1),
        // and z stays 1.
        float value = Radius / defaultSize.MeterGame;
        transform.localScale = new Vector3(value, value, 1);
    }

    public override void SetTurn(int turn)
    {
        base.SetTurn(turn);
    }

    public override void UpdateMove()
    {
        // Uses the fixed timestep, so this step moves the bullet a fixed amount per fixed update.
        CenterPosition += direction * currentSpeed * Time.fixedDeltaTime;
    }
    /// <summary>
    /// 炸弹回合数更新
    /// </summary>
    public override void UpdateTurn()
    {
        // Counts down one turn and passes the new value through SetTurn so the base class sees it.
        currentTurn--;
        SetTurn(currentTurn);
    }

    public override void OnUnitCollisionEnter(Unit unit)
    {
        if (OwnerSkill.IsTarget(unit, Owner, SkillTargetType.TARGET_ENEMY))
        {
            StartCoroutine(GameUtil.CalculateSkillAttackDamage(Owner, unit, OwnerSkill.SkillValue, (result) =>
            {
                unit.DamageHP(Owner, result, 0);
                // Set inside the callback, so the bullet is marked dead only after the damage
                // result arrives.
                die = true;
                FXBomb();
            }));
        }
    }

    public override void OnUnitCollisionStay(Unit unit)
    {
    }

    public override void OnUnitCollisionExit(Unit unit)
    {
    }
    public override bool Bomb()
    {
        return false;
    }
    public void FXBomb()
    {
        Singleton<FXManager>.Instance.ActivateFX(hitFXName, CenterPosition, true);
    }
    public override void Fire()
    {
        fx = Singleton<FXManager>.Instance.ActivateFX(bulletFXName, CenterPosition, true);
        // Parenting makes the travelling effect follow the bullet's centre.
        fx.transform.parent = CenterTransform;
    }
}
