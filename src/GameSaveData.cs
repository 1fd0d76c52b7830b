using System;
using System.Collections.Generic;

/// <summary>
/// A battle as GameSave keeps it: the stage and its rounds, the turn counters and whose turn it is,
/// the team HP, and the units, field items and mines. A save whose loaded flag is false was
/// written at the start of the stage, before the battle had anything to keep.
/// </summary>
[Serializable]
public class GameSaveData
{
	public bool loaded;
	public long loadedCode;
	public long userOid;
	public string version;
	public string saveVersion;

	public int selectedStageId;
	public long GameDataIndex;
	public List<ApiGameData> gameDataList;
	public List<List<ApiLootData>> lootDataList;
	public List<List<int>> lootGameItemDataList;
	public int gameItemSpawnTurn;

	public int currentRound;
	public int finalRound;
	public int currentTurn;
	public int currentTurnInRound;
	public int currentTurnIndex;
	public long currentTurnUnit;
	public int nextTurnIndex;
	public long nextTurnUnit;

	public int userHP;
	public int userMaxHP;
	public UserSaveData helper;

	public List<UnitSaveData> userUnitDataList = new List<UnitSaveData>();
	public List<UnitSaveData> mobUnitDataList = new List<UnitSaveData>();
	public List<GameItemSaveData> gameItemDataList = new List<GameItemSaveData>();
	public List<GameShapeSaveData> gameShapeDataList = new List<GameShapeSaveData>();

	public void SaveUserCharacterData(List<UserCharacter> userCharacterList)
	{
		userUnitDataList.Clear();
		for (int i = 0; i < userCharacterList.Count; i++)
		{
			// Empty team slots are left out.
			if (userCharacterList[i] != null)
			{
				userUnitDataList.Add(ToUnitSaveData(userCharacterList[i].UserUnit));
			}
		}
	}

	/// <summary>
	/// Each user unit keeps where it stands, its SP and battle record.
	/// </summary>
	public void SaveUserUnitData(List<Unit> unitList)
	{
		userUnitDataList.Clear();
		for (int i = 0; i < unitList.Count; i++)
		{
			Unit unit = unitList[i];
			UnitSaveData usd = ToUnitSaveData(unit.userCharacter.UserUnit);
			usd.position = new Vector2Serialize(unit.CenterPosition);
			usd.sp = unit.GetData("IB_SP");
			usd.feedback = unit.feedbackData;
			userUnitDataList.Add(usd);
		}
	}

	/// <summary>
	/// Only timed buffs are kept; the lasting ones come back with the mob's skills when it is made
	/// again.
	/// </summary>
	public void SaveMobUnitData(List<Unit> unitList)
	{
		mobUnitDataList.Clear();
		for (int i = 0; i < unitList.Count; i++)
		{
			Unit unit = unitList[i];
			UnitSaveData usd = new UnitSaveData();
			usd.position = new Vector2Serialize(unit.CenterPosition);
			usd.alive = unit.IsAlive;
			usd.hp = unit.HP;
			usd.enableMobUltimateSkill = unit.Mob.EnableMobUltimateSkill;
			usd.enableMobActiveSkill = unit.Mob.EnableMobActiveSkill;
			usd.currentPatternList = new List<int>(unit.Mob.CurrentPaturnList);
			usd.buffList = new List<GameBuffSaveData>();
			for (int j = 0; j < unit.buffList.Count; j++)
			{
				if (unit.buffList[j].turn > 0)
				{
					usd.buffList.Add(new GameBuffSaveData(unit.buffList[j]));
				}
			}
			mobUnitDataList.Add(usd);
		}
	}

	public void SaveGameItemData(List<GameItem> gameItemList)
	{
		gameItemDataList.Clear();
		for (int i = 0; i < gameItemList.Count; i++)
		{
			GameItemSaveData gisd = new GameItemSaveData();
			gisd.id = gameItemList[i].ItemData.id;
			gisd.position = new Vector2Serialize(gameItemList[i].CenterPosition);
			gameItemDataList.Add(gisd);
		}
	}

	/// <summary>
	/// Ability objects (gravity fields) are left out; their mob's skills make them again.
	/// </summary>
	public void SaveGameShapeDataList(List<SkillObject> skillObjectList)
	{
		gameShapeDataList.Clear();
		for (int i = 0; i < skillObjectList.Count; i++)
		{
			SkillObject skillObject = skillObjectList[i];
			if (skillObject.skillObjectType == SkillObject.SkillObjectType.Active)
			{
				GameShapeSaveData gssd = new GameShapeSaveData();
				gssd.type = skillObject.skillType;
				gssd.etc = skillObject.ToJson();
				gameShapeDataList.Add(gssd);
			}
		}
	}

	private UnitSaveData ToUnitSaveData(ApiUserUnit userUnit)
	{
		UnitSaveData usd = new UnitSaveData();
		usd.unitOid = userUnit.unit_oid;
		usd.userOid = userUnit.user_oid;
		usd.id = userUnit.unit_id;
		usd.totalExp = userUnit.unit_total_exp;
		usd.level = userUnit.unit_level;
		usd.levelUpgrade = userUnit.level_upgrade;
		usd.luckPoint = userUnit.unit_luck_point;
		usd.boostAttack = userUnit.boost_attack;
		usd.boostDistance = userUnit.boost_distance;
		usd.boostHP = userUnit.boost_hp;
		usd.ultimateSkillUid = userUnit.ultimateskill_uid;
		usd.ultimateSkillExp = userUnit.ultimateskill_exp;
		return usd;
	}
}
