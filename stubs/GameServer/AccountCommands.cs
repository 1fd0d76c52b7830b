// Stand-in for the game server's account commands: server time, version, banners, account create,
// login, backup and restore, user info and search, nickname, comment, push, tutorial level, records.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		// What this server hands out: the app version it serves, the terms version the player
		// agrees to, and a new account's purse and unit slots.
		const string AppVersion = "1.0.4";
		const string ResourceVersion = "1.0.0";
		const string TermsVersion = "1";
		const int StartCash = 10;
		const long StartGold = 10000;
		const int StartFriendPoint = 100;
		const int StartUnitSlots = 30;
		const int StartingUnitCount = 3;
		const int DeckCount = 7;

		// The client's own patterns for a nickname and a comment.
		static readonly Regex NicknamePattern = new Regex("^[^'\";:()/\\-+@<>\\s]{2,8}$");
		static readonly Regex CommentPattern = new Regex("^[^'\";:()/\\-+@<>]{2,25}$");

		void AddAccountCommands()
		{
			Add("EX_SERVER_TIME", false, c => new JObject { { "time", Now } });
			Add("EX_GET_VERSION", false, GetVersion);
			Add("EX_GET_BANNER_LIST", false, c => new JObject {
				{ "banner_tbl", new JObject { { "main_area", new JArray() }, { "shop_area", new JArray() }, { "friend_area", new JArray() } } } });
			Add("ACCOUNT_CREATE", false, AccountCreate);
			Add("ACCOUNT_LOGIN", false, AccountLogin);
			Add("ACCOUNT_RESTORE", false, AccountRestore);
			Add("LANNOVIA_TESTSEARCHUSER", false, BackupUserSearch);
			Add("ACCOUNT_BACKUP", true, AccountBackup);
			Add("EX_USER_INFO", true, c => new JObject { { "user_tbl", UserTbl(c.User) } });
			Add("EX_SEARCH_USER_INFO", true, SearchUser);
			Add("EX_UPDATE_NICKNAME", true, UpdateNickname);
			Add("EX_UPDATE_COMMENT", true, UpdateComment);
			Add("EX_USER_PUSH_ONOFF", true, c =>
			{
				c.User.Push = c.Bool("pushonoff");
				return new JObject { { "pushonoff", c.User.Push } };
			});
			Add("EX_UPDATE_TUTORIAL_LEVEL", true, c =>
			{
				TutorialStep(c);
				return null;
			});
			Add("EX_GET_GAMERECORD", true, GameRecord);
			Add("EX_GET_CRYSTAL", true, c => new JObject { { "crystal_log_tbl", ToJson(new ApiCrystalLog {
				RemainGoods = c.User.PaidCash, RemainFreeGoods = c.User.Cash - c.User.PaidCash }) } });
		}

		/// <summary>The served versions; an app older than the served one must update.</summary>
		JObject GetVersion(Call c)
		{
			PushPlatformType platform;
			Require(Enum.TryParse(c.Str("push_platform_type"), out platform), ApiErrorType.NotExistsPushPlatform, "Unknown push platform.");
			Version client;
			bool old = !Version.TryParse(c.Str("version"), out client) || client < Version.Parse(AppVersion);
			ApiGameVersion version = new ApiGameVersion();
			version.appVersion = AppVersion;
			version.resVersion = ResourceVersion;
			version.termsVersion = TermsVersion;
			version.resourceList = new System.Collections.Generic.List<ApiResourceVersion>();
			version.force_update_url = Url + "res/update";
			version.isNecessariness = old;
			return new JObject { { "version_tbl", ToJson(version) } };
		}

		JObject SessionReply(Account acc)
		{
			ApiSession session = new ApiSession();
			session.user_oid = acc.Oid;
			session.sessionkey = acc.SessionKey;
			session.device_id = acc.DeviceId;
			session.pushonoff = acc.Push;
			return new JObject { { "account_tbl", ToJson(session) } };
		}

		long NewSessionKey()
		{
			byte[] b = new byte[8];
			random.NextBytes(b);
			return BitConverter.ToInt64(b, 0) & long.MaxValue;
		}

		JObject AccountCreate(Call c)
		{
			string nickname = c.Str("nickname");
			Require(NicknamePattern.IsMatch(nickname), ApiErrorType.WrongData, "That nickname can't be used.");
			Require(!State.Accounts.Values.Any(a => a.Nickname == nickname), ApiErrorType.SameNickName, "That nickname is taken.");

			Account acc = new Account();
			acc.Tutorial = NewAccountTutorial;
			acc.Oid = State.NextUserOid++;
			acc.SessionKey = NewSessionKey();
			acc.DeviceId = c.Has("device_id") ? c.Str("device_id") : "";
			acc.Nickname = nickname;
			acc.Cash = StartCash;
			acc.Gold = StartGold;
			acc.FriendPoint = StartFriendPoint;
			acc.UnitMax = StartUnitSlots;
			ExportUserRank rank = Tables.Rank(1);
			acc.FriendMax = rank != null ? rank.max_friend : 0;
			acc.Energy = MaxEnergy(acc);
			acc.EnergyTime = Now;
			acc.Created = Now;
			acc.LastLogin = Now;
			acc.LoginDays = 1;
			acc.NonstopLoginDays = 1;
			State.Accounts[acc.Oid] = acc;

			// The starting set: the first normal, collectable characters of the lowest grade.
			var start = Tables.Characters
				.Where(ch => ch.char_type == CharacterType.Normal && ch.collection_visible != 0 && ch.teamId < (int)TeamList.NPC)
				.OrderBy(ch => ch.grade).ThenBy(ch => ch.index)
				.Take(StartingUnitCount).ToList();
			foreach (ExCharacterData ch in start)
				NewUnit(acc, ch.char_id);
			for (int i = 0; i < DeckCount; ++i)
			{
				ApiUnitTeam deck = new ApiUnitTeam();
				deck.deck_oid = State.NextDeckOid++;
				deck.slotnum = i + 1;
				deck.is_use = i == 0;
				acc.Decks.Add(deck);
			}
			ApiUnitTeam first = acc.Decks[0];
			first.leader = acc.Units.Count > 0 ? acc.Units[0].unit_oid : 0;
			first.unit1 = acc.Units.Count > 1 ? acc.Units[1].unit_oid : 0;
			first.unit2 = acc.Units.Count > 2 ? acc.Units[2].unit_oid : 0;

			WelcomeMail(acc);
			return SessionReply(acc);
		}

		/// <summary>A new account's welcome gifts in the post box: crystals, gold, friend points and a unit.</summary>
		void WelcomeMail(Account acc)
		{
			const ApiPostBoxData.PostAttachType goods = ApiPostBoxData.PostAttachType.Goods;
			Mail(acc, "Welcome", "Welcome aboard! Here are some crystals.", goods, (long)ApiPostBoxData.AttachItem.Crystal, 50);
			Mail(acc, "Welcome", "Gold to start your journey.", goods, (long)ApiPostBoxData.AttachItem.Gold, 5000);
			Mail(acc, "Welcome", "Friend points for the friend summon.", goods, (long)ApiPostBoxData.AttachItem.FriendPoint, 100);
			ExCharacterData gift = Tables.Characters
				.Where(ch => ch.char_type == CharacterType.Normal && ch.collection_visible != 0 && ch.teamId < (int)TeamList.NPC)
				.OrderByDescending(ch => ch.grade).ThenBy(ch => ch.index).FirstOrDefault();
			if (gift != null)
				Mail(acc, "Welcome", "A companion for your team.", ApiPostBoxData.PostAttachType.Unit, gift.char_id, 1);
		}

		Account Find(long oid)
		{
			Account acc;
			return State.Accounts.TryGetValue(oid, out acc) ? acc : null;
		}

		JObject AccountLogin(Call c)
		{
			Account acc = Find(c.Long("user_oid"));
			Require(acc != null, ApiErrorType.NotExistsPlatformID, "No such account.");
			acc.SessionKey = NewSessionKey();
			if (c.Has("device_id"))
				acc.DeviceId = c.Str("device_id");
			DateTime now = Now;
			if (acc.LastLogin.Date != now.Date)
			{
				acc.LoginDays++;
				acc.NonstopLoginDays = acc.LastLogin.Date == now.Date.AddDays(-1) ? acc.NonstopLoginDays + 1 : 1;
			}
			acc.LastLogin = now;
			return SessionReply(acc);
		}

		JObject AccountBackup(Call c)
		{
			string id = c.Str("account_restore_id");
			Require(!string.IsNullOrEmpty(id), ApiErrorType.ParamNotValidError, "No backup account given.");
			c.User.RestoreId = id;
			return null;
		}

		Account BackedUp(Call c)
		{
			Account acc = Find(c.Long(c.Has("search_user_oid") ? "search_user_oid" : "user_oid"));
			string id = c.Has("account_restore_id") ? c.Str("account_restore_id") : null;
			Require(acc != null && acc.RestoreId != null && acc.RestoreId == id, ApiErrorType.NotExistsData, "No backup matches.");
			return acc;
		}

		/// <summary>Moves a backed-up account to the device that asks; its next login goes from there.</summary>
		JObject AccountRestore(Call c)
		{
			Account acc = BackedUp(c);
			if (c.Has("device_id"))
				acc.DeviceId = c.Str("device_id");
			acc.SessionKey = NewSessionKey();
			return null;
		}

		JObject BackupUserSearch(Call c)
		{
			return new JObject { { "user_search_tbl", SearchInfo(BackedUp(c)) } };
		}

		JObject SearchUser(Call c)
		{
			Account acc = Find(c.Long("search_user_oid"));
			Require(acc != null, ApiErrorType.NotExistsData, "No such user.");
			return new JObject { { "user_search_tbl", SearchInfo(acc) } };
		}

		/// <summary>The leader of the deck in use.</summary>
		ApiUserUnit Leader(Account acc)
		{
			ApiUnitTeam deck = acc.Decks.Find(d => d.is_use) ?? acc.Decks.FirstOrDefault();
			ApiUserUnit unit = deck != null ? acc.Unit(deck.leader) : null;
			return unit ?? acc.Units.FirstOrDefault();
		}

		/// <summary>user_search_tbl: the user and its leader unit; ability slots open one per over-level.</summary>
		JToken SearchInfo(Account acc)
		{
			ApiUserSearchInfo info = new ApiUserSearchInfo();
			info.user_oid = acc.Oid;
			info.publisher_id = acc.Oid.ToString();
			info.nickname = acc.Nickname;
			info.todaycomment = acc.Comment;
			info.friend_count_max = acc.FriendMax;
			info.total_exp = acc.TotalExp;
			info.user_level = acc.Level;
			info.last_login_time = acc.LastLogin;
			ApiUserUnit leader = Leader(acc);
			if (leader != null)
			{
				ExCharacterData ch = CharacterOf(leader);
				info.unit_oid = leader.unit_oid;
				info.unit_table_index = leader.unit_id;
				info.unit_total_exp = leader.unit_total_exp;
				info.unit_level = leader.unit_level;
				info.unit_level_upgrade = leader.level_upgrade;
				info.unit_luck_point = leader.unit_luck_point;
				info.boost_attack = leader.boost_attack;
				info.boost_distance = leader.boost_distance;
				info.boost_hp = leader.boost_hp;
				info.ability_skill1 = ch.skillAbility1;
				info.ability_skill2 = ch.skillAbility2;
				info.ability_skill3 = ch.skillAbility3;
				info.ability_slot1 = ch.skillAbility1 != 0;
				info.ability_slot2 = ch.skillAbility2 != 0 && leader.level_upgrade >= 1;
				info.ability_slot3 = ch.skillAbility3 != 0 && leader.level_upgrade >= 2;
			}
			return ToJson(info);
		}

		JObject UpdateNickname(Call c)
		{
			string nickname = c.Str("nickname");
			Require(NicknamePattern.IsMatch(nickname), ApiErrorType.WrongData, "That nickname can't be used.");
			Require(nickname != c.User.Nickname, ApiErrorType.ModifyUserInfo, "That is already your nickname.");
			Require(!State.Accounts.Values.Any(a => a.Nickname == nickname), ApiErrorType.SameNickName, "That nickname is taken.");
			c.User.Nickname = nickname;
			return null;
		}

		JObject UpdateComment(Call c)
		{
			string comment = c.Str("today_comment");
			Require(CommentPattern.IsMatch(comment), ApiErrorType.WrongData, "That comment can't be used.");
			c.User.Comment = comment;
			return null;
		}

		JObject GameRecord(Call c)
		{
			Account acc = c.User;
			ApiRecordLog log = new ApiRecordLog();
			log.user_rank = acc.Level;
			log.user_exp = acc.TotalExp;
			log.nonstop_login_count = acc.NonstopLoginDays;
			log.total_login_count = acc.LoginDays;
			log.total_fspoint_amount = acc.FriendPointGained;
			log.total_gold_amount = acc.GoldGained;
			return new JObject { { "record_log_tbl", ToJson(log) } };
		}
	}
}
