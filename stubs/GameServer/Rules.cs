// Stand-in for the game server's shared rules: stamina recovery, user rank and unit levels from
// the tables, currencies, new units and rewards, and the user_tbl and sync_result replies.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int OverLevelStep = 15;
		const int UltimateLevelMax = 5;

		static void Require(bool condition, int code, string message)
		{
			if (!condition)
				throw new ApiError(code, message);
		}

		#region user
		int MaxEnergy(Account acc)
		{
			ExportUserRank rank = Tables.Rank(acc.Level);
			return rank != null ? rank.max_bc : 1;
		}

		int RechargeSeconds
		{
			get { return Math.Max(1, Tables.Config.ap_recharge_time); }
		}

		/// <summary>
		/// Gives back the points due since EnergyTime, the time the next point comes: one at that
		/// time and one each recharge interval after it, up to the maximum.
		/// </summary>
		void RecoverEnergy(Account acc)
		{
			int max = MaxEnergy(acc);
			DateTime now = Now;
			if (acc.Energy >= max || now < acc.EnergyTime)
				return;
			int due = (int)((now - acc.EnergyTime).TotalSeconds / RechargeSeconds) + 1;
			if (acc.Energy + due >= max)
			{
				acc.Energy = max;
				acc.EnergyTime = now;
			}
			else
			{
				acc.Energy += due;
				acc.EnergyTime = acc.EnergyTime.AddSeconds(RechargeSeconds * due);
			}
		}

		void SpendEnergy(Account acc, int cost)
		{
			RecoverEnergy(acc);
			Require(acc.Energy >= cost, ApiErrorType.NotEnoughBattleCost, "Not enough stamina.");
			if (acc.Energy >= MaxEnergy(acc))
				acc.EnergyTime = Now.AddSeconds(RechargeSeconds);
			acc.Energy -= cost;
		}

		/// <summary>
		/// Rank rows hold the total experience that ends each level; a level up raises the friend
		/// limit, fills the stamina and pays the rank's level_reward in crystals.
		/// </summary>
		void AddUserExp(Account acc, int exp)
		{
			acc.TotalExp += exp;
			ExportUserRank rank = Tables.Rank(acc.Level);
			while (rank != null && acc.TotalExp >= rank.next_exp && Tables.Rank(acc.Level + 1) != null)
			{
				acc.Level++;
				rank = Tables.Rank(acc.Level);
				acc.FriendMax = Math.Max(acc.FriendMax, rank.max_friend);
				acc.Cash += rank.level_reward;
				RecoverEnergy(acc);
				acc.Energy = Math.Max(acc.Energy, rank.max_bc);
			}
		}

		void SpendCash(Account acc, int cost)
		{
			Require(acc.Cash >= cost, ApiErrorType.NotEnoughCash, "Not enough crystals.");
			acc.Cash -= cost;
		}

		void SpendGold(Account acc, long cost)
		{
			Require(acc.Gold >= cost, ApiErrorType.NotEnoughGameMoney, "Not enough gold.");
			acc.Gold -= cost;
		}

		void AddGold(Account acc, long gold)
		{
			acc.Gold += gold;
			acc.GoldGained += gold;
		}

		void AddFriendPoint(Account acc, int points)
		{
			acc.FriendPoint += points;
			acc.FriendPointGained += points;
		}

		/// <summary>user_tbl: the account as ApiUserInfo, with the stamina brought up to date.</summary>
		JToken UserTbl(Account acc)
		{
			RecoverEnergy(acc);
			ApiUserInfo info = new ApiUserInfo();
			info.user_oid = acc.Oid;
			info.publisher_id = acc.Oid.ToString();
			info.nickname = acc.Nickname;
			info.todaycomment = acc.Comment;
			info.unit_inventory_max = acc.UnitMax;
			info.friend_count_max = acc.FriendMax;
			info.last_energy = acc.Energy;
			info.last_energy_check_time = acc.EnergyTime;
			info.game_money = acc.Gold;
			info.cash = acc.Cash;
			info.friendship_point = acc.FriendPoint;
			info.total_exp = acc.TotalExp;
			info.user_level = acc.Level;
			info.tutorial_level = acc.Tutorial;
			info.create_time = acc.Created;
			info.last_login_time = acc.LastLogin;
			info.server_time = Now;
			return ToJson(info);
		}

		JObject SyncResult(Account acc)
		{
			ApiSyncResult sync = new ApiSyncResult();
			sync.is_sync_achieve = acc.SyncAchieve;
			sync.is_sync_postbox = acc.SyncPostbox;
			sync.is_sync_friend = acc.SyncFriend;
			sync.is_sync_collection = acc.SyncCollection;
			sync.is_sync_attendance = acc.AttendanceDay.Date != Now.Date;
			return (JObject)ToJson(sync);
		}

		/// <summary>Counts toward an achievement counter (and this week's) and raises the achievement flag.</summary>
		void Progress(Account acc, string counter, int amount)
		{
			string weekly = WeeklyCounter(counter, Now);
			acc.Counters[counter] = acc.Count(counter) + amount;
			acc.Counters[weekly] = acc.Count(weekly) + amount;
			acc.SyncAchieve = true;
		}
		#endregion

		#region units
		/// <summary>A fresh unit of the character, with the character's skills, owned by acc.</summary>
		ApiUserUnit NewUnit(Account acc, int charId)
		{
			ExCharacterData c = Tables.Character(charId);
			Require(c != null, ApiErrorType.NotExistsCharacter, "No such character " + charId + ".");
			ApiUserUnit unit = new ApiUserUnit();
			unit.unit_oid = State.NextUnitOid++;
			unit.user_oid = acc.Oid;
			unit.unit_id = charId;
			unit.unit_level = 1;
			unit.activeskill_uid = c.skillActive;
			unit.ultimateskill_uid = c.skillUltimate;
			unit.take_time = Now;
			acc.Units.Add(unit);
			if (!acc.Collection.ContainsKey(charId) || acc.Collection[charId] != CollectionState.Get)
			{
				acc.Collection[charId] = CollectionState.Get;
				acc.SyncCollection = true;
			}
			return unit;
		}

		/// <summary>
		/// Gives a reward of one kind (RewardType: crystals, gold, friend points, stamina; any other
		/// value is a character id, value units of it). New units are added to units.
		/// </summary>
		void GiveReward(Account acc, int kind, int value, List<ApiUserUnit> units)
		{
			switch ((RewardType)kind)
			{
				case RewardType.NONE:
					break;
				case RewardType.CRYSTAL:
					acc.Cash += value;
					break;
				case RewardType.GOLD:
					AddGold(acc, value);
					break;
				case RewardType.FRIENDPOINT:
					AddFriendPoint(acc, value);
					break;
				case RewardType.AP:
					RecoverEnergy(acc);
					acc.Energy += value;
					break;
				default:
					for (int i = 0; i < value; ++i)
						units.Add(NewUnit(acc, kind));
					break;
			}
		}

		ExCharacterData CharacterOf(ApiUserUnit unit)
		{
			ExCharacterData c = Tables.Character(unit.unit_id);
			Require(c != null, ApiErrorType.NotExistsEssentialData, "No character data for " + unit.unit_id + ".");
			return c;
		}

		ApiUserUnit OwnUnit(Account acc, long unitOid)
		{
			ApiUserUnit unit = acc.Unit(unitOid);
			Require(unit != null, ApiErrorType.NotExistsData, "No such unit.");
			return unit;
		}

		bool InDeck(Account acc, long unitOid)
		{
			return acc.Decks.Any(d => d.leader == unitOid || d.unit1 == unitOid || d.unit2 == unitOid);
		}

		/// <summary>The grade's last level: the one past its last level row (as UserCharacter counts).</summary>
		int FinalLevel(CharacterGrade grade)
		{
			List<ExportUnitLevelExp> rows = Tables.LevelRows(grade);
			int level = 1;
			while (rows.Exists(r => r.level == level))
				level++;
			return level;
		}

		/// <summary>Over-level steps a grade has: one less than its number (as UserCharacter has it).</summary>
		static int OverLevelSteps(CharacterGrade grade)
		{
			return (int)grade - 1;
		}

		/// <summary>The level cap: the grade's last level, 15 lower for each over-level step not yet taken.</summary>
		int MaxLevel(ApiUserUnit unit)
		{
			CharacterGrade grade = CharacterOf(unit).grade;
			return FinalLevel(grade) - OverLevelStep * (OverLevelSteps(grade) - unit.level_upgrade);
		}

		/// <summary>Total experience at which a level starts (row L holds the total that reaches level L+1).</summary>
		int LevelStartExp(CharacterGrade grade, int level)
		{
			ExportUnitLevelExp prev = Tables.LevelRows(grade).Find(r => r.level == level - 1);
			return prev != null ? prev.next_exp : 0;
		}

		/// <summary>Adds experience and sets the level it reaches; at the cap the experience stops at the cap's start.</summary>
		void AddUnitExp(ApiUserUnit unit, int exp)
		{
			CharacterGrade grade = CharacterOf(unit).grade;
			int max = MaxLevel(unit);
			unit.unit_total_exp += exp;
			List<ExportUnitLevelExp> rows = Tables.LevelRows(grade);
			while (unit.unit_level < max)
			{
				ExportUnitLevelExp row = rows.Find(r => r.level == unit.unit_level);
				if (row == null || unit.unit_total_exp < row.next_exp)
					break;
				unit.unit_level++;
			}
			if (unit.unit_level >= max)
				unit.unit_total_exp = Math.Min(unit.unit_total_exp, LevelStartExp(grade, max));
		}

		/// <summary>Adds ultimate-skill experience, up to the total that reaches the last ultimate level.</summary>
		void AddUltimateExp(ApiUserUnit unit, int exp)
		{
			List<ExportUnitUltimateLevelExp> rows = Tables.UltimateRows(CharacterOf(unit).grade).FindAll(r => r.level < UltimateLevelMax);
			int cap = rows.Count > 0 ? rows.Max(r => r.next_exp) : 0;
			unit.ultimateskill_exp = Math.Min(unit.ultimateskill_exp + exp, cap);
		}

		// The unit rules the client's UserCharacter shows: a material gives its table experience
		// and its luck, an upgrade costs the grade's price per material, a sale pays the table price.
		int MaterialExp(ApiUserUnit material)
		{
			return CharacterOf(material).matarialExp;
		}

		int UpgradePrice(ApiUserUnit baseUnit, int materialCount)
		{
			ExportUnitGradeCost cost = Tables.GradeCost(CharacterOf(baseUnit).grade);
			return cost != null ? cost.upgrade_price * materialCount : 0;
		}

		int SellPrice(ApiUserUnit unit)
		{
			return CharacterOf(unit).sellPrice;
		}

		JArray UnitList(IEnumerable<ApiUserUnit> units)
		{
			return new JArray(units.Select(u => ToJson(u)));
		}
		#endregion

		#region mail
		ApiPostBoxData Mail(Account acc, string subject, string body, ApiPostBoxData.PostAttachType type, long attachOid, int value)
		{
			ApiPostBoxData mail = new ApiPostBoxData();
			mail.postbox_oid = State.NextMailOid++;
			mail.subject = subject;
			mail.body = body;
			mail.receive_date = Now;
			mail.attach_type = type;
			mail.attach_oid = attachOid;
			mail.attach_value = value;
			acc.Mails.Add(mail);
			acc.SyncPostbox = true;
			return mail;
		}
		#endregion
	}
}
