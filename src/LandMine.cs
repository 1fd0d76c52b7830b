/*
 * Implements a mine that counts down turns, shows the count on a separate label that follows it,
 * and damages user units. It is built either directly from active skill data or from JSON with
 * keys A00 to A02, which ToJson writes back. UpdateTurn lowers the count, and Bomb detonates once
 * the count reaches zero; contact with an attacking user unit detonates it early.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LandMine : SkillObject
{
    private GameObject numberTurnLabel;
    public GameMeterData bombSize;

    public int damage = 1000;

    protected override void Awake()
    {
        base.Awake();

        skillObjectType = SkillObjectType.Active;
        var numberLabelObject = ResourceHelper.LoadPrefab("Game/NumberTarget");
        // The label is instantiated on its own rather than as a child, so FollowObject keeps it
        // beside the mine and OnDestroy has to destroy it explicitly.
        numberTurnLabel = Instantiate(numberLabelObject) as GameObject;
        FollowObject follow = numberTurnLabel.GetComponent<FollowObject>();
        follow.targetObject = gameObject;
        follow.offset = new Vector3(0.25f, -0.25f, 0);
        bombSize.MeterUser = 10f;
    }

    protected override void OnDestroy()
    {
        NGUITools.Destroy(numberTurnLabel);
        base.OnDestroy();
    }

    public override void FromJson(string json)
    {
        var deserializeProtocol = new
        {
            A00 = 0,
            A01 = new Vector2Serialize(0f, 0f),
            A02 = 0,
            A03 = 0.0f,
            A04 = 0
        };
        var packet = JsonConvert.DeserializeAnonymousType(json, deserializeProtocol);

        var mobActiveSkillData = Singleton<DataManager>.Instance.GetExportMobActiveSkillDataByUid(packet.A00);
        // FromActiveSkillData resets the turn to 3, so the saved turn from A02 must be applied
        // after it.
        FromActiveSkillData(mobActiveSkillData);
        CenterPosition = (Vector3) packet.A01;
        SetTurn(packet.A02);
    }

    public override string ToJson()
    {
        JObject jData = new JObject();

        jData["A00"] = skillUid;
        jData["A01"] = JObject.FromObject(new Vector2Serialize(CenterPosition));
        jData["A02"] = currentTurn;

        return JsonConvert.SerializeObject(jData);
    }

    public void FromActiveSkillData(ExMobActiveSkill mobActiveSkillData)
    {
        skillUid = mobActiveSkillData.Uid;
        skillType = (int) mobActiveSkillData.SkillInfo.type;
        SetSize(mobActiveSkillData.SkillInfo.size.MeterGame);
        SetDamage((int) mobActiveSkillData.attackRatioValue);
        SetTurn(3);
    }

    public void SetDamage(int damage)
    {
        this.damage = damage;
    }

    public void SetSize(float size)
    {
        Radius = size;
        // Scale is the ratio of the requested radius to defaultSize.MeterGame; a radius twice the
        // default gives x and y scale 2, while z stays 1.
        float adjustmentRadius = Radius / defaultSize.MeterGame;
        transform.localScale = new Vector3(adjustmentRadius, adjustmentRadius, 1f);
    }

    public override void SetTurn(int turn)
    {
        base.SetTurn(turn);

        numberTurnLabel.GetComponent<UILabel>().text = turn.ToString();
    }

    public override void UpdateMove()
    {
    }

    public override void UpdateTurn()
    {
        // Starting from 3, three calls bring currentTurn to 0, and from then on Bomb detonates.
        --currentTurn;
        SetTurn(currentTurn);
    }

    public override void OnUnitCollisionEnter(Unit unit)
    {
        // Only units that are both attackers and user units trigger it; this path uses the
        // anti-skill damage check with skillType, unlike Bomb.
        if (unit.Attacker && unit.IsUser)
        {
            unit.DamageHPWithCheckAntiSkill(null, damage, skillType);
            die = true;
            FXBomb();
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
        if (currentTurn <= 0)
        {
            List<Unit> targetUnitList = EntityManager.UserUnitList;
            for (int i = 0; i < targetUnitList.Count; ++i)
            {
                // The blast radius is bombSize.MeterGame, not the mine's own Radius set by
                // SetSize.
                if (Entity.IsCollision(targetUnitList[i].CenterPosition, targetUnitList[i].Radius,
                    CenterPosition, bombSize.MeterGame))
                {
                    targetUnitList[i].DamageHP(null, damage, 0f);
                }
            }

            die = true;
            FXBomb();
            Destroy(gameObject);
            return true;
        }

        return false;
    }

    public void FXBomb()
    {
        Singleton<FXManager>.Instance.ActivateFX("ef_boom", CenterPosition, true);
    }
}
