// Stand-in for the game server's summon (gacha) commands: premium, friend-point, event and the
// tutorial's premium draw, each picking units at random from the character table's pools.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	public partial class GameServer
	{
		const int MaxDrawCount = 10;
		/// <summary>The event draw's kind as the client sends it, and its GachaKind in the event list.</summary>
		const string EventGachaKind = "ExtraBatManGacha";

		void AddGachaCommands()
		{
			Add("EX_GACHA_PRIMIUMGACHA", true, c => Draw(c, PremiumPool(), UIGNBGacha.GachaCostPrimium, 0));
			Add("EX_GACHA_PRIMIUMGACHA_FOR_TUTORIAL", true, c =>
			{
				TutorialStep(c);
				// No SSR: the enchant lesson's focus stands on the stage's two SSR units, first in grade order.
				return Draw(c, PremiumPool().Where(p => p.Key.grade < CharacterGrade.SSR).ToList(), 0, 0);
			});
			Add("EX_GACHA_FRIEND", true, c => Draw(c, FriendPool(), 0, UIGNBGacha.GachaCostFriend));
			Add("EX_GACHA_CUSTUMGACHA", true, c =>
			{
				Require(string.Equals(c.Str("gacha_kind"), EventGachaKind, StringComparison.OrdinalIgnoreCase) && GachaEvents().Any(e =>
					e.gacha_kind == GachaKind.EXTRABATMANGACHA && e.is_event && e.begin_date <= Now && Now <= e.end_date),
					ApiErrorType.ImpossibleRequest, "This summon event is over.");
				return Draw(c, EventPool(), UIGNBGacha.GachaCostPrimium, 0);
			});
		}

		/// <summary>Characters a player can own: fighting units that show in the collection, no NPCs.</summary>
		IEnumerable<ExCharacterData> Summonable()
		{
			return Tables.Characters.Where(ch => ch.collection_visible != 0 && ch.teamId < (int)TeamList.NPC
				&& ch.grade >= CharacterGrade.N && ch.grade <= CharacterGrade.SSR);
		}

		/// <summary>Premium: normal units of grade R and up, weighted R 70, SR 25, SSR 5.</summary>
		List<KeyValuePair<ExCharacterData, int>> PremiumPool()
		{
			return Summonable().Where(ch => ch.char_type == CharacterType.Normal && ch.grade >= CharacterGrade.R)
				.Select(ch => new KeyValuePair<ExCharacterData, int>(ch, ch.grade == CharacterGrade.R ? 70 : ch.grade == CharacterGrade.SR ? 25 : 5)).ToList();
		}

		/// <summary>Friend points: grade N and R units of every kind, boost and material units included.</summary>
		List<KeyValuePair<ExCharacterData, int>> FriendPool()
		{
			return Summonable().Where(ch => ch.grade <= CharacterGrade.R)
				.Select(ch => new KeyValuePair<ExCharacterData, int>(ch, ch.grade == CharacterGrade.N ? 80 : 20)).ToList();
		}

		/// <summary>The event draw: normal units of grade SR and up, evenly.</summary>
		List<KeyValuePair<ExCharacterData, int>> EventPool()
		{
			return Summonable().Where(ch => ch.char_type == CharacterType.Normal && ch.grade >= CharacterGrade.SR)
				.Select(ch => new KeyValuePair<ExCharacterData, int>(ch, 1)).ToList();
		}

		ExCharacterData Pick(List<KeyValuePair<ExCharacterData, int>> pool)
		{
			int roll = random.Next(pool.Sum(p => p.Value));
			foreach (KeyValuePair<ExCharacterData, int> p in pool)
			{
				if (roll < p.Value)
					return p.Key;
				roll -= p.Value;
			}
			return pool[pool.Count - 1].Key;
		}

		/// <summary>
		/// Takes the cost (crystals or friend points per draw) and adds count units picked from the
		/// pool. Refused while the unit list is over its slots, as the client's overflow check.
		/// </summary>
		JObject Draw(Call c, List<KeyValuePair<ExCharacterData, int>> pool, int cashEach, int friendPointEach)
		{
			Account acc = c.User;
			int count = c.Int("gacha_count");
			Require(count >= 1 && count <= MaxDrawCount, ApiErrorType.ParamNotValidError, "Bad summon count.");
			Require(pool.Count > 0, ApiErrorType.NotExistsEssentialData, "Nothing to summon.");
			Require(acc.Units.Count <= acc.UnitMax, ApiErrorType.AlreadyFullOfItem, "Your unit slots are full.");
			if (friendPointEach > 0)
			{
				Require(acc.FriendPoint >= friendPointEach * count, ApiErrorType.NotEnoughFeather, "Not enough friend points.");
				acc.FriendPoint -= friendPointEach * count;
			}
			SpendCash(acc, cashEach * count);
			List<ApiUserUnit> units = new List<ApiUserUnit>();
			for (int i = 0; i < count; ++i)
				units.Add(NewUnit(acc, Pick(pool).char_id));
			Progress(acc, "gacha", count);
			return new JObject { { "user_tbl", UserTbl(acc) }, { "unit_tbl", UnitList(units) } };
		}
	}
}
