// Stand-in for the game server's unit commands: unit list, hold, sell, decks, collection, and
// the growth commands (enchant, over-level, evolution, mutation, and their tutorial forms).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int MaxEnchantMaterials = 10;

		void AddUnitCommands()
		{
			Add("EX_GET_UNIT_LIST", true, c => new JObject { { "unit_tbl", UnitList(c.User.Units) } });
			Add("EX_SET_UNIT_HOLD", true, c =>
			{
				OwnUnit(c.User, c.Long("unit_oid")).ishold = c.Bool("ishold");
				return null;
			});
			Add("EX_UNIT_SELL", true, SellUnits);
			Add("EX_GET_DECK_LIST", true, c => new JObject { { "deck_tbl", new JArray(c.User.Decks.Select(d => ToJson(d))) } });
			Add("EX_SET_DECK", true, SetDeck);
			Add("EX_USE_DECK", true, c =>
			{
				UseDeck(c.User, c.Long("deck_oid"));
				return null;
			});
			Add("EX_MAKE_TEAM", true, MakeTeam);
			Add("EX_GET_COLLECTION", true, c =>
			{
				c.User.SyncCollection = false;
				return new JObject { { "collection_tbl", new JArray(c.User.Collection.Select(p =>
					ToJson(new ApiCollectionData { unit_table_index = p.Key, unit_state = p.Value }))) } };
			});
			Add("EX_UNIT_STRENGTHEN", true, c => Enchant(c, false));
			Add("EX_UNIT_STRENGTHEN_FOR_TUTORIAL", true, c => Enchant(c, true));
			Add("EX_UNIT_OVER_LEVEL", true, c => OverLevel(c, false));
			Add("EX_UNIT_OVER_LEVEL_FOR_TUTORIAL", true, c => OverLevel(c, true));
			Add("EX_UNIT_EVOLUTION", true, c => Evolution(c, false));
			Add("EX_UNIT_EVOLUTION_FOR_TUTORIAL", true, c => Evolution(c, true));
			Add("EX_UNIT_MUTATION", true, Mutation);
		}

		/// <summary>Sells units for gold; held units, units in a team and NO_SELL units are refused.</summary>
		JObject SellUnits(Call c)
		{
			Account acc = c.User;
			long[] oids = c.Longs("foodunit_oid").Distinct().ToArray();
			Require(oids.Length > 0, ApiErrorType.ParamNotValidError, "No unit to sell.");
			long gold = 0;
			foreach (long oid in oids)
			{
				ApiUserUnit unit = OwnUnit(acc, oid);
				ExCharacterData ch = CharacterOf(unit);
				Require(!unit.ishold && !InDeck(acc, oid) && (ch.limitType & CharacterLimitType.NO_SELL) == 0,
					ApiErrorType.CannotSellUnit, "That unit can't be sold.");
				gold += SellPrice(unit);
			}
			acc.Units.RemoveAll(u => oids.Contains(u.unit_oid));
			AddGold(acc, gold);
			return new JObject { { "user_tbl", UserTbl(acc) } };
		}

		#region decks
		/// <summary>Checks a deck's units: owned, battle-capable, and no character twice.</summary>
		void CheckDeck(Account acc, long leader, long unit1, long unit2)
		{
			List<int> chars = new List<int>();
			foreach (long oid in new[] { leader, unit1, unit2 })
			{
				if (oid == 0)
					continue;
				ApiUserUnit unit = OwnUnit(acc, oid);
				ExCharacterData ch = CharacterOf(unit);
				Require((ch.limitType & CharacterLimitType.NO_BATTLE) == 0, ApiErrorType.WrongData, "That unit can't join a team.");
				Require(!chars.Contains(unit.unit_id), ApiErrorType.WrongData, "The same unit can't be in a team twice.");
				chars.Add(unit.unit_id);
			}
		}

		ApiUnitTeam OwnDeck(Account acc, long deckOid)
		{
			ApiUnitTeam deck = acc.Decks.Find(d => d.deck_oid == deckOid);
			Require(deck != null, ApiErrorType.NotExistsData, "No such team.");
			return deck;
		}

		void UseDeck(Account acc, long deckOid)
		{
			ApiUnitTeam use = OwnDeck(acc, deckOid);
			foreach (ApiUnitTeam d in acc.Decks)
				d.is_use = d == use;
		}

		JObject SetDeck(Call c)
		{
			ApiUnitTeam deck = OwnDeck(c.User, c.Long("deck_oid"));
			long leader = c.Long("leader"), unit1 = c.Long("unit1"), unit2 = c.Long("unit2");
			CheckDeck(c.User, leader, unit1, unit2);
			deck.leader = leader;
			deck.unit1 = unit1;
			deck.unit2 = unit2;
			return null;
		}

		/// <summary>Saves every team at once and the one in use; nothing changes if any team is refused.</summary>
		JObject MakeTeam(Call c)
		{
			List<ApiUnitTeam> sent = c.Json("deck_tbl").ToObject<List<ApiUnitTeam>>();
			foreach (ApiUnitTeam t in sent)
			{
				OwnDeck(c.User, t.deck_oid);
				CheckDeck(c.User, t.leader, t.unit1, t.unit2);
			}
			JToken use = c.Json("deck_use_tbl");
			OwnDeck(c.User, use.Value<long>("deck_oid"));
			foreach (ApiUnitTeam t in sent)
			{
				ApiUnitTeam deck = OwnDeck(c.User, t.deck_oid);
				deck.leader = t.leader;
				deck.unit1 = t.unit1;
				deck.unit2 = t.unit2;
			}
			UseDeck(c.User, use.Value<long>("deck_oid"));
			return null;
		}
		#endregion

		#region growth
		/// <summary>
		/// Takes count units of a character as material: not the base, not held, not in a team.
		/// </summary>
		List<ApiUserUnit> TakeMaterials(Account acc, ApiUserUnit baseUnit, int[] ids, int[] counts)
		{
			List<ApiUserUnit> taken = new List<ApiUserUnit>();
			for (int i = 0; ids != null && i < ids.Length; ++i)
			{
				if (ids[i] == 0)
					continue;
				int need = counts != null && i < counts.Length ? counts[i] : 1;
				List<ApiUserUnit> have = acc.Units.Where(u => u.unit_id == ids[i] && u != baseUnit && !u.ishold
					&& !InDeck(acc, u.unit_oid) && !taken.Contains(u)).Take(need).ToList();
				Require(have.Count == need, ApiErrorType.NotEnoughData, "Not enough material units.");
				taken.AddRange(have);
			}
			return taken;
		}

		/// <summary>The reply of a growth command: the user, the grown unit and what became of each unit.</summary>
		JObject GrowthReply(Account acc, ApiUserUnit unit, ApiUnitResult.UnitResultStatus status, List<ApiUserUnit> materials)
		{
			acc.Units.RemoveAll(u => materials.Contains(u));
			JArray results = new JArray();
			results.Add(ToJson(new ApiUnitResult { unit_oid = unit.unit_oid, unit_status = status }));
			foreach (ApiUserUnit m in materials)
				results.Add(ToJson(new ApiUnitResult { unit_oid = m.unit_oid, unit_status = ApiUnitResult.UnitResultStatus.Material }));
			return new JObject { { "user_tbl", UserTbl(acc) }, { "unit_tbl", ToJson(unit) }, { "result_unit_tbl", results } };
		}

		/// <summary>
		/// Saves the last tutorial mode completed (-1 new, 0 none); the tutorial forms of the growth
		/// and draw commands are free and save the level they are sent with.
		/// </summary>
		void TutorialStep(Call c)
		{
			int level = c.Int("tutorial_level");
			Require(level >= -1 && level < (int)TutorialManager.TutorialMode.Max, ApiErrorType.WrongData, "Bad tutorial level.");
			c.User.Tutorial = level;
		}

		/// <summary>
		/// Feeds material units to a base unit: experience and ultimate experience from the
		/// materials, boosts from boost units and from units of the same person, and luck from the
		/// same person, each up to the character's maximum. A roll may double or triple the experience.
		/// </summary>
		JObject Enchant(Call c, bool tutorial)
		{
			Account acc = c.User;
			ApiUserUnit baseUnit = OwnUnit(acc, c.Long("unit_oid"));
			ExCharacterData baseChar = CharacterOf(baseUnit);
			Require((baseChar.limitType & CharacterLimitType.NO_TRAINING) == 0, ApiErrorType.CannotEnchantUnit, "That unit can't be upgraded.");
			long[] oids = c.Longs("foodunit_oid").Distinct().ToArray();
			Require(oids.Length > 0 && oids.Length <= MaxEnchantMaterials, ApiErrorType.NotExistsFoodUnit, "Pick material units.");
			List<ApiUserUnit> mats = new List<ApiUserUnit>();
			foreach (long oid in oids)
			{
				ApiUserUnit m = acc.Unit(oid);
				Require(m != null && m != baseUnit, ApiErrorType.NotExistsFoodUnit, "No such material unit.");
				Require(!m.ishold && !InDeck(acc, oid), ApiErrorType.CannotEnchantUnit, "Locked units and team units can't be material.");
				mats.Add(m);
			}
			if (tutorial)
				TutorialStep(c);
			else
				SpendGold(acc, UpgradePrice(baseUnit, mats.Count));

			int exp = 0, ultimate = 0;
			foreach (ApiUserUnit m in mats)
			{
				ExCharacterData mc = CharacterOf(m);
				exp += MaterialExp(m);
				ultimate += mc.ultimateExp;
				if (mc.char_type == CharacterType.Boost)
				{
					ExBoostStatData boost = Tables.Boost(mc.char_id);
					if (boost != null)
					{
						baseUnit.boost_attack += boost.attack;
						baseUnit.boost_hp += boost.hp;
						baseUnit.boost_distance += boost.distance;
					}
				}
				else if (mc.personId == baseChar.personId)
				{
					baseUnit.unit_luck_point += m.unit_luck_point;
					baseUnit.boost_attack += m.boost_attack;
					baseUnit.boost_hp += m.boost_hp;
					baseUnit.boost_distance += m.boost_distance;
				}
			}
			baseUnit.boost_attack = Math.Min(baseUnit.boost_attack, baseChar.max_boost_attack);
			baseUnit.boost_hp = Math.Min(baseUnit.boost_hp, baseChar.max_boost_hp);
			baseUnit.boost_distance = Math.Min(baseUnit.boost_distance, baseChar.max_boost_distance);
			baseUnit.unit_luck_point = Math.Min(baseUnit.unit_luck_point, baseChar.max_luck_point);

			// Success x1, Great x2 (one in ten), Fantastic x3 (one in fifty); the tutorial always succeeds.
			int roll = tutorial ? 99 : random.Next(100);
			ResultState result = roll < 2 ? ResultState.Fantastic : roll < 12 ? ResultState.Great : ResultState.Success;
			int factor = result == ResultState.Fantastic ? 3 : result == ResultState.Great ? 2 : 1;
			AddUnitExp(baseUnit, exp * factor);
			AddUltimateExp(baseUnit, ultimate);
			Progress(acc, "enchant", 1);

			JObject reply = GrowthReply(acc, baseUnit, ApiUnitResult.UnitResultStatus.Enchant, mats);
			reply["enchant_tbl"] = ToJson(new ApiEnchant { level = baseUnit.unit_level, exp = exp * factor, result = result.ToString() });
			return reply;
		}

		/// <summary>Raises the level cap of a unit at its cap by one step, for the table's materials and price.</summary>
		JObject OverLevel(Call c, bool tutorial)
		{
			Account acc = c.User;
			ApiUserUnit unit = OwnUnit(acc, c.Long("unit_oid"));
			ExCharacterData ch = CharacterOf(unit);
			Require(unit.level_upgrade < OverLevelSteps(ch.grade), ApiErrorType.CannotAwakeUnit, "That unit can't go over its level any more.");
			Require(unit.unit_level >= MaxLevel(unit), ApiErrorType.CannotAwakeUnit, "The unit must be at its maximum level.");
			ExportUnitOverLevel row = Tables.OverLevel(ch.overLevelId, unit.level_upgrade);
			Require(row != null, ApiErrorType.NotExistsEssentialData, "No over-level data for that unit.");
			List<ApiUserUnit> mats = TakeMaterials(acc, unit, row.mat_unit_id, row.mat_unit_count);
			if (tutorial)
				TutorialStep(c);
			else
				SpendGold(acc, row.price);
			unit.level_upgrade++;
			unit.unit_level++;
			unit.unit_total_exp = Math.Max(unit.unit_total_exp, LevelStartExp(ch.grade, unit.unit_level));
			return GrowthReply(acc, unit, ApiUnitResult.UnitResultStatus.OverLevel, mats);
		}

		/// <summary>Turns a unit at its cap into another character (evolution or mutation), keeping its growth.</summary>
		void Transform(ApiUserUnit unit, int charId)
		{
			ExCharacterData to = Tables.Character(charId);
			Require(to != null, ApiErrorType.NotExistsEssentialData, "No data for the new form.");
			unit.unit_id = charId;
			unit.unit_level = 1;
			unit.unit_total_exp = 0;
			unit.level_upgrade = 0;
			unit.activeskill_uid = to.skillActive;
			unit.ultimateskill_uid = to.skillUltimate;
		}

		JObject Evolution(Call c, bool tutorial)
		{
			Account acc = c.User;
			ApiUserUnit unit = OwnUnit(acc, c.Long("unit_oid"));
			ExCharacterData ch = CharacterOf(unit);
			ExportUnitEvolution row = Tables.Evolution(ch.evolution_id);
			Require(ch.evolution_id != 0 && row != null, ApiErrorType.CannotAwakeUnit, "That unit can't evolve.");
			Require(unit.unit_level >= FinalLevel(ch.grade), ApiErrorType.CannotAwakeUnit, "The unit must be at its final level.");
			List<ApiUserUnit> mats = TakeMaterials(acc, unit, row.mat_unit_id, row.mat_unit_count);
			if (tutorial)
				TutorialStep(c);
			else
				SpendGold(acc, row.price);
			Transform(unit, row.evo_unit_id);
			acc.Collection[row.evo_unit_id] = CollectionState.Get;
			acc.SyncCollection = true;
			return GrowthReply(acc, unit, ApiUnitResult.UnitResultStatus.Evolution, mats);
		}

		/// <summary>Turns a unit at its cap into the mutation the player chose (the row's no).</summary>
		JObject Mutation(Call c)
		{
			Account acc = c.User;
			ApiUserUnit unit = OwnUnit(acc, c.Long("unit_oid"));
			ExCharacterData ch = CharacterOf(unit);
			int no = c.Int("no");
			ExportUnitMutation row = Tables.Mutations.Find(m => m.no == no);
			Require(ch.mutation_id != 0 && row != null && row.mutation_id == ch.mutation_id, ApiErrorType.CannotAwakeUnit, "That unit can't take that mutation.");
			Require(unit.unit_level >= FinalLevel(ch.grade), ApiErrorType.CannotAwakeUnit, "The unit must be at its final level.");
			List<ApiUserUnit> mats = TakeMaterials(acc, unit, row.mat_unit_id, row.mat_unit_count);
			SpendGold(acc, row.price);
			Transform(unit, row.mut_unit_id);
			acc.Collection[row.mut_unit_id] = CollectionState.Get;
			acc.SyncCollection = true;
			return GrowthReply(acc, unit, ApiUnitResult.UnitResultStatus.Mutation, mats);
		}
		#endregion
	}
}
