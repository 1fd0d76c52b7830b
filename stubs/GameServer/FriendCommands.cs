// Stand-in for the game server's friend commands: friend list, helper (assistant) list, request,
// agree, cancel and cancel-all, between the accounts of this server.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int HelperListSize = 10;

		void AddFriendCommands()
		{
			Add("EX_GET_FRIEND_LIST", true, c =>
			{
				c.User.SyncFriend = false;
				return FriendTbl(c.User);
			});
			Add("EX_GET_ASSISTANT_LIST", true, HelperList);
			Add("EX_SET_FRIEND_REQUEST", true, FriendRequest);
			Add("EX_SET_FRIEND_AGREE", true, FriendAgree);
			Add("EX_SET_FRIEND_CANCEL", true, c =>
			{
				long oid = c.Long("friend_oid");
				Require(c.User.Friends.ContainsKey(oid), ApiErrorType.NotExistsFriend, "That user is not on your list.");
				Unlink(c.User, oid);
				return FriendTbl(c.User);
			});
			Add("EX_SET_FRIEND_BATCH_CANCEL", true, c =>
			{
				foreach (long oid in c.User.Friends.Where(p => p.Value.Status == FriendStatus.Request).Select(p => p.Key).ToList())
					Unlink(c.User, oid);
				return FriendTbl(c.User);
			});
		}

		/// <summary>friend_tbl: friends (Complete) and requests received (Request); requests sent stay out.</summary>
		JObject FriendTbl(Account acc)
		{
			JArray list = new JArray();
			foreach (KeyValuePair<long, FriendLink> p in acc.Friends)
			{
				if (p.Value.Status == FriendStatus.Complete || p.Value.Status == FriendStatus.Request)
					list.Add(FriendEntry(acc, Find(p.Key), p.Value));
			}
			return new JObject { { "friend_tbl", list } };
		}

		/// <summary>One ApiUserFriend: the other user as seen by acc, with its leader unit.</summary>
		JToken FriendEntry(Account acc, Account other, FriendLink link)
		{
			ApiUserFriend f = new ApiUserFriend();
			f.user_oid = acc.Oid;
			f.friend_oid = other.Oid;
			f.status = link != null ? link.Status : FriendStatus.Wait;
			f.user_level = other.Level;
			f.nickname = other.Nickname;
			f.today_comment = other.Comment;
			f.last_login_time = other.LastLogin;
			ApiUserUnit leader = Leader(other);
			if (leader != null)
			{
				f.lastused_leaderoid = leader.unit_oid;
				f.unit_table_index = leader.unit_id;
				f.unit_total_exp = leader.unit_total_exp;
				f.unit_level = leader.unit_level;
				f.unit_luck_point = leader.unit_luck_point;
				f.boost_attack = leader.boost_attack;
				f.boost_distance = leader.boost_distance;
				f.boost_hp = leader.boost_hp;
				f.ultimateskill = leader.ultimateskill_uid;
				f.ultimateskill_exp = leader.ultimateskill_exp;
				f.unit_level_upgrade = leader.level_upgrade;
			}
			f.rspoint_cycle = RsPointCycle;
			f.rspoint = link != null ? link.RsPoint : 0;
			f.rspoint_reward_oid = (int)RewardType.GOLD;
			f.rspoint_reward_value = RsPointGold;
			return ToJson(f);
		}

		/// <summary>assistant_tbl: every friend, then other players (Wait) who logged in last, up to the list size.</summary>
		JObject HelperList(Call c)
		{
			Account acc = c.User;
			JArray list = new JArray();
			foreach (KeyValuePair<long, FriendLink> p in acc.Friends.Where(p => p.Value.Status == FriendStatus.Complete))
				list.Add(FriendEntry(acc, Find(p.Key), p.Value));
			IEnumerable<Account> others = State.Accounts.Values
				.Where(a => a != acc && !acc.Friends.ContainsKey(a.Oid) && a.Units.Count > 0)
				.OrderByDescending(a => a.LastLogin)
				.Take(Math.Max(0, HelperListSize - list.Count));
			foreach (Account other in others)
				list.Add(FriendEntry(acc, other, null));
			return new JObject { { "assistant_tbl", list } };
		}

		void CheckFriendRoom(Account acc, Account other)
		{
			Require(acc.Friends.Count(p => p.Value.Status == FriendStatus.Complete) < acc.FriendMax, ApiErrorType.OverflowData, "Your friend list is full.");
			Require(other.Friends.Count(p => p.Value.Status == FriendStatus.Complete) < other.FriendMax, ApiErrorType.OverflowData, "That user's friend list is full.");
		}

		/// <summary>Asks another user; if they had asked already, both become friends.</summary>
		JObject FriendRequest(Call c)
		{
			Account acc = c.User;
			long oid = c.Long("friend_oid");
			Account other = Find(oid);
			Require(other != null, ApiErrorType.NotExistsFriend, "No such user.");
			Require(other != acc, ApiErrorType.WrongRequest, "You can't add yourself.");
			FriendLink link;
			if (acc.Friends.TryGetValue(oid, out link))
			{
				Require(link.Status != FriendStatus.Complete, ApiErrorType.AlreadyYourFriend, "You are already friends.");
				Require(link.Status == FriendStatus.Request, ApiErrorType.CannotInviteFriend, "You have already asked that user.");
				return FriendAgree(c);
			}
			CheckFriendRoom(acc, other);
			acc.Friends[oid] = new FriendLink { Status = FriendStatus.Wait };
			other.Friends[acc.Oid] = new FriendLink { Status = FriendStatus.Request };
			other.SyncFriend = true;
			return null;
		}

		JObject FriendAgree(Call c)
		{
			Account acc = c.User;
			long oid = c.Long("friend_oid");
			FriendLink link;
			Account other = Find(oid);
			Require(other != null && acc.Friends.TryGetValue(oid, out link) && link.Status == FriendStatus.Request,
				ApiErrorType.NotExistsFriend, "There is no request from that user.");
			CheckFriendRoom(acc, other);
			acc.Friends[oid].Status = FriendStatus.Complete;
			other.Friends[acc.Oid] = new FriendLink { Status = FriendStatus.Complete };
			other.SyncFriend = true;
			Progress(acc, "friend", 1);
			Progress(other, "friend", 1);
			return null;
		}

		/// <summary>Ends a friendship or a request, on both sides.</summary>
		void Unlink(Account acc, long oid)
		{
			acc.Friends.Remove(oid);
			Account other = Find(oid);
			if (other != null && other.Friends.Remove(acc.Oid))
				other.SyncFriend = true;
		}
	}
}
