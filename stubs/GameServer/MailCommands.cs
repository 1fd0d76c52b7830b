// Stand-in for the game server's post box, attendance and achievement commands: mail with
// attachments, the daily attendance stamp (its reward mailed), and achievements counted from play.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const string DateFormat = "yyyy-MM-dd HH:mm:ss";

		/// <summary>One attendance day's reward: a RewardType or a character id, and an amount.</summary>
		class DayReward
		{
			public int Kind;
			public int Value;
			public string Comment;
		}

		/// <summary>An achievement: a play counter reaching a goal, with its reward and where it leads.</summary>
		class Achievement
		{
			public int Oid;
			public int Step;
			public string Counter;
			public int Goal;
			public int RewardKind;
			public int RewardValue;
			public string Subject;
			public BannerAction Location;
			public string LocationValue;
		}

		// The attendance cycle of ten days.
		static readonly DayReward[] AttendanceRewards = {
			new DayReward { Kind = (int)RewardType.GOLD, Value = 1000, Comment = "Day 1" },
			new DayReward { Kind = (int)RewardType.FRIENDPOINT, Value = 50, Comment = "Day 2" },
			new DayReward { Kind = (int)RewardType.CRYSTAL, Value = 5, Comment = "Day 3" },
			new DayReward { Kind = (int)RewardType.GOLD, Value = 2000, Comment = "Day 4" },
			new DayReward { Kind = (int)RewardType.FRIENDPOINT, Value = 100, Comment = "Day 5" },
			new DayReward { Kind = (int)RewardType.CRYSTAL, Value = 10, Comment = "Day 6" },
			new DayReward { Kind = (int)RewardType.GOLD, Value = 5000, Comment = "Day 7" },
			new DayReward { Kind = (int)RewardType.FRIENDPOINT, Value = 200, Comment = "Day 8" },
			new DayReward { Kind = (int)RewardType.GOLD, Value = 10000, Comment = "Day 9" },
			new DayReward { Kind = (int)RewardType.CRYSTAL, Value = 20, Comment = "Day 10" },
		};

		// Achievements by counter; "etc" ones are done by visiting their link (the ETC command).
		static readonly Achievement[] Achievements = {
			new Achievement { Oid = 1, Counter = "gacha", Goal = 1, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 5, Subject = "Summon a unit", Location = BannerAction.Scene, LocationValue = "GNB_Gacha" },
			new Achievement { Oid = 2, Counter = "gacha", Goal = 10, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 10, Subject = "Summon 10 units", Location = BannerAction.Scene, LocationValue = "GNB_Gacha" },
			new Achievement { Oid = 3, Counter = "clear", Goal = 1, RewardKind = (int)RewardType.GOLD, RewardValue = 1000, Subject = "Clear a stage", Location = BannerAction.Scene, LocationValue = "GamePlay_Mode_Select" },
			new Achievement { Oid = 4, Counter = "clear", Goal = 10, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 10, Subject = "Clear 10 stages", Location = BannerAction.Scene, LocationValue = "GamePlay_Mode_Select" },
			new Achievement { Oid = 5, Counter = "enchant", Goal = 1, RewardKind = (int)RewardType.FRIENDPOINT, RewardValue = 50, Subject = "Upgrade a unit", Location = BannerAction.Scene, LocationValue = "Unit_UpgradeList" },
			new Achievement { Oid = 6, Counter = "friend", Goal = 1, RewardKind = (int)RewardType.FRIENDPOINT, RewardValue = 100, Subject = "Make a friend", Location = BannerAction.Scene, LocationValue = "Friend_Search" },
			new Achievement { Oid = 7, Counter = "etc7", Goal = 1, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 3, Subject = "Read the game's help", Location = BannerAction.Http, LocationValue = "help" },
		};

		// Weekly achievements: steps of one counter, counted from Monday.
		static readonly Achievement[] WeeklyAchievements = {
			new Achievement { Oid = 101, Step = 1, Counter = "clear", Goal = 3, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 5, Subject = "Clear 3 stages this week", Location = BannerAction.Scene, LocationValue = "GamePlay_Mode_Select" },
			new Achievement { Oid = 101, Step = 2, Counter = "clear", Goal = 10, RewardKind = (int)RewardType.CRYSTAL, RewardValue = 10, Subject = "Clear 10 stages this week", Location = BannerAction.Scene, LocationValue = "GamePlay_Mode_Select" },
			new Achievement { Oid = 102, Step = 1, Counter = "gacha", Goal = 3, RewardKind = (int)RewardType.GOLD, RewardValue = 3000, Subject = "Summon 3 units this week", Location = BannerAction.Scene, LocationValue = "GNB_Gacha" },
		};

		void AddMailCommands()
		{
			Add("EX_GET_POSTBOX_LIST", true, c =>
			{
				c.User.SyncPostbox = false;
				return PostboxTbl(c.User);
			});
			Add("EX_GET_POSTBOX_REWARD", true, PostboxReward);
			Add("EX_GET_POSTBOX_HOLD", true, c =>
			{
				OwnMail(c.User, c.Long("postbox_oid")).is_hold = c.Bool("ishold");
				return null;
			});
			Add("EX_GET_POSTBOX_HOLD_BUNDLE", true, c =>
			{
				long[] hold = c.Longs("hold_arr_postbox_oid"), open = c.Longs("open_arr_postbox_oid");
				List<ApiPostBoxData> held = hold.Select(o => OwnMail(c.User, o)).ToList();
				List<ApiPostBoxData> opened = open.Select(o => OwnMail(c.User, o)).ToList();
				held.ForEach(m => m.is_hold = true);
				opened.ForEach(m => m.is_hold = false);
				return PostboxTbl(c.User);
			});
			Add("EX_GET_POSTBOX_REMOVE", true, c =>
			{
				RemoveMails(c.User, new[] { OwnMail(c.User, c.Long("postbox_oid")) });
				return null;
			});
			Add("EX_GET_POSTBOX_REMOVE_BUNDLE", true, c =>
			{
				RemoveMails(c.User, c.Longs("arr_postbox_oid").Select(o => OwnMail(c.User, o)).ToList());
				return PostboxTbl(c.User);
			});
			Add("EX_GET_POSTBOX_BATCH_REMOVE", true, c =>
			{
				c.User.Mails.RemoveAll(m => m.is_read && !m.is_hold);
				return PostboxTbl(c.User);
			});
			Add("EX_GET_EVENT_ATTENDANCE", true, Attendance);
			Add("EX_GAME_GET_ACHIEVEMENT", true, c =>
			{
				c.User.SyncAchieve = false;
				JObject reply = AchievementTbl(c.User);
				reply.Merge(WeeklyTbl(c.User));
				return reply;
			});
			Add("EX_GAME_ACHIEVEMENT_REWARD", true, AchievementReward);
			Add("EX_GAME_ACHIEVEMENT_WEEKLY_REWARD", true, WeeklyReward);
			Add("EX_GAME_ACHIEVEMENT_ETC", true, c =>
			{
				int oid = c.Int("achieve_oid");
				Achievement a = Achievements.FirstOrDefault(x => x.Oid == oid);
				Require(a != null && a.Location != BannerAction.Scene, ApiErrorType.NotExistsData, "No such achievement.");
				if (c.User.Count(a.Counter) < a.Goal)
					Progress(c.User, a.Counter, 1);
				return null;
			});
		}

		#region post box
		JObject PostboxTbl(Account acc)
		{
			return new JObject { { "postbox_tbl", new JArray(acc.Mails.OrderByDescending(m => m.postbox_oid).Select(m => ToJson(m))) } };
		}

		ApiPostBoxData OwnMail(Account acc, long oid)
		{
			ApiPostBoxData mail = acc.Mails.Find(m => m.postbox_oid == oid);
			Require(mail != null, ApiErrorType.NotExistsData, "No such mail.");
			return mail;
		}

		/// <summary>Only read mail that is not held can go.</summary>
		void RemoveMails(Account acc, IList<ApiPostBoxData> mails)
		{
			foreach (ApiPostBoxData m in mails)
			{
				Require(m.is_read, ApiErrorType.ImpossibleRequest, "Receive the mail before deleting it.");
				Require(!m.is_hold, ApiErrorType.ImpossibleRequest, "A kept mail can't be deleted.");
			}
			foreach (ApiPostBoxData m in mails)
				acc.Mails.Remove(m);
		}

		/// <summary>Receives a mail: its attachment (crystals, gold, friend points or units) is given and it is read.</summary>
		JObject PostboxReward(Call c)
		{
			Account acc = c.User;
			ApiPostBoxData mail = OwnMail(acc, c.Long("postbox_oid"));
			Require(!mail.is_read, ApiErrorType.AlreadyRequest, "That mail was already received.");
			List<ApiUserUnit> units = new List<ApiUserUnit>();
			// Goods carry the kind (1 crystals, 2 gold, 3 friend points) in attach_oid, units the character id.
			if (mail.attach_type != ApiPostBoxData.PostAttachType.None)
				GiveReward(acc, (int)mail.attach_oid, mail.attach_value, units);
			mail.is_read = true;
			return new JObject { { "user_tbl", UserTbl(acc) }, { "unit_tbl", UnitList(units) } };
		}
		#endregion

		#region attendance
		/// <summary>
		/// The first call of a day stamps the next day of the ten-day cycle and mails its reward.
		/// </summary>
		JObject Attendance(Call c)
		{
			Account acc = c.User;
			DateTime today = Now.Date;
			if (acc.AttendanceDay.Date != today)
			{
				acc.AttendanceCount = acc.AttendanceCount % AttendanceRewards.Length + 1;
				acc.AttendanceDay = today;
				DayReward r = AttendanceRewards[acc.AttendanceCount - 1];
				Mail(acc, "Attendance", r.Comment + " attendance reward.", ApiPostBoxData.PostAttachType.Goods, r.Kind, r.Value);
			}
			DateTime start = today.AddDays(1 - acc.AttendanceCount);
			ApiAttendanceEvent ev = new ApiAttendanceEvent();
			ev.attendance = new ApiAttendance { attendance_no = 1, title = "Daily attendance",
				schedule_sdate = start, schedule_edate = start.AddDays(AttendanceRewards.Length).AddSeconds(-1) };
			ev.reward = AttendanceRewards.Select((r, i) => new ApiAttendanceReward { attendance_reward_no = i + 1, attendance_no = 1,
				days_count = i + 1, days_comment = r.Comment, days_reward_type = r.Kind, days_reward_value = r.Value }).ToArray();
			ev.complete_count = acc.AttendanceCount;
			return new JObject { { "attendance_event_tbl", ToJson(ev) } };
		}
		#endregion

		#region achievements
		static DateTime WeekStart(DateTime now)
		{
			return now.Date.AddDays(-(((int)now.DayOfWeek + 6) % 7));
		}

		/// <summary>A weekly counter: the counts of this week only.</summary>
		static string WeeklyCounter(string counter, DateTime now)
		{
			return counter + "@" + WeekStart(now).ToString("yyyyMMdd");
		}

		ApiAchieveData AchieveData(Account acc, Achievement a)
		{
			ApiAchieveData d = new ApiAchieveData();
			d.achievement_oid = a.Oid;
			d.reward = new[] { new ApiAchieveData.RewardData { Reward_type = a.RewardKind > (int)RewardType.AP ? 2 : 1, Reward = a.RewardKind, Count = a.RewardValue } };
			d.subject = a.Subject;
			d.content = a.Subject + ".";
			d.location_type = a.Location;
			d.location_value = a.Location == BannerAction.Http ? Url + a.LocationValue : a.LocationValue;
			d.begin_data = acc.Created.ToString(DateFormat);
			d.end_date = acc.Created.AddYears(10).ToString(DateFormat);
			d.achieve_goal = a.Goal;
			d.achieve_value = Math.Min(acc.Count(a.Counter), a.Goal);
			d.is_achieve = d.achieve_value >= a.Goal;
			return d;
		}

		JObject AchievementTbl(Account acc)
		{
			return new JObject {
				{ "achieve_tbl", new JArray(Achievements.Where(a => !acc.AchievementsDone.Contains(a.Oid)).Select(a => ToJson(AchieveData(acc, a)))) },
				{ "achieve_complete_tbl", new JArray(Achievements.Where(a => acc.AchievementsDone.Contains(a.Oid)).Select(a => ToJson(AchieveData(acc, a)))) } };
		}

		string WeeklyKey(Achievement a)
		{
			return a.Oid + ":" + a.Step + "@" + WeekStart(Now).ToString("yyyyMMdd");
		}

		ApiAchieveWeeklyData WeeklyData(Account acc, Achievement a)
		{
			ApiAchieveWeeklyData d = new ApiAchieveWeeklyData();
			d.achievement_oid = a.Oid;
			d.achv_weekly_idx = a.Step;
			d.reward = a.RewardKind;
			d.reward_value = a.RewardValue;
			d.subject = a.Subject;
			d.content = a.Subject + ".";
			d.location_type = a.Location;
			d.location_value = a.LocationValue;
			d.begin_date = WeekStart(Now).ToString(DateFormat);
			d.end_date = WeekStart(Now).AddDays(7).AddSeconds(-1).ToString(DateFormat);
			d.achieve_goal = a.Goal;
			d.achieve_value = Math.Min(acc.Count(WeeklyCounter(a.Counter, Now)), a.Goal);
			d.is_achieve = d.achieve_value >= a.Goal;
			return d;
		}

		JObject WeeklyTbl(Account acc)
		{
			return new JObject {
				{ "achieve_weekly_tbl", new JArray(WeeklyAchievements.Where(a => !acc.WeeklyDone.Contains(WeeklyKey(a))).Select(a => ToJson(WeeklyData(acc, a)))) },
				{ "achieve_weekly_complete_tbl", new JArray(WeeklyAchievements.Where(a => acc.WeeklyDone.Contains(WeeklyKey(a))).Select(a => ToJson(WeeklyData(acc, a)))) } };
		}

		JObject AchievementReward(Call c)
		{
			Account acc = c.User;
			int oid = c.Int("achieve_oid");
			Achievement a = Achievements.FirstOrDefault(x => x.Oid == oid);
			Require(a != null, ApiErrorType.NotExistsData, "No such achievement.");
			Require(!acc.AchievementsDone.Contains(oid), ApiErrorType.AlreadyRequest, "That reward was already received.");
			Require(acc.Count(a.Counter) >= a.Goal, ApiErrorType.ImpossibleRequest, "That achievement is not complete yet.");
			acc.AchievementsDone.Add(oid);
			return Reward(acc, a, AchievementTbl);
		}

		JObject WeeklyReward(Call c)
		{
			Account acc = c.User;
			int oid = c.Int("achieve_oid"), step = c.Int("achieve_weekly_idx");
			Achievement a = WeeklyAchievements.FirstOrDefault(x => x.Oid == oid && x.Step == step);
			Require(a != null, ApiErrorType.NotExistsData, "No such achievement.");
			Require(!acc.WeeklyDone.Contains(WeeklyKey(a)), ApiErrorType.AlreadyRequest, "That reward was already received.");
			Require(acc.Count(WeeklyCounter(a.Counter, Now)) >= a.Goal, ApiErrorType.ImpossibleRequest, "That achievement is not complete yet.");
			acc.WeeklyDone.Add(WeeklyKey(a));
			return Reward(acc, a, WeeklyTbl);
		}

		/// <summary>Gives the achievement's reward; the reply is the list the table gives after it, the user and the units given.</summary>
		JObject Reward(Account acc, Achievement a, Func<Account, JObject> table)
		{
			List<ApiUserUnit> units = new List<ApiUserUnit>();
			GiveReward(acc, a.RewardKind, a.RewardValue, units);
			JObject reply = table(acc);
			reply["user_tbl"] = UserTbl(acc);
			reply["unit_tbl"] = UnitList(units);
			return reply;
		}
		#endregion
	}
}
