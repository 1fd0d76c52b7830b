// Stand-in for the game server's database: the accounts, rooms and counters of one run, in memory.
using System;
using System.Collections.Generic;

namespace GameServerStub
{
	/// <summary>Everything the server remembers during a run; lock it while reading or changing.</summary>
	public class ServerState
	{
		public readonly Dictionary<long, Account> Accounts = new Dictionary<long, Account>();
		public readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();

		// User oids start at 10000001: the friend search sends no id below 10000000.
		public long NextUserOid = 10000001;
		public long NextUnitOid = 1;
		public long NextDeckOid = 1;
		public long NextMailOid = 1;
		public long NextGameIndex = 1;
		public long NextOrderNo = 1;
		public long NextRoomNo = 1;
	}

	/// <summary>One player's account: the fields of user_tbl and what the commands keep for it.</summary>
	public class Account
	{
		public long Oid;
		public long SessionKey;
		public string DeviceId;
		public bool Push = true;
		public string RestoreId;

		public string Nickname;
		public string Comment = "";
		public int Cash;
		/// <summary>Crystals bought with money; never raised here, since billing answers unpaid.</summary>
		public int PaidCash;
		public long Gold;
		public int FriendPoint;
		public int Energy;
		/// <summary>When the next stamina point comes back (as the client's ApPointTimeCommit reads it).</summary>
		public DateTime EnergyTime;
		public int TotalExp;
		public int Level = 1;
		public int Tutorial = -1;
		public int UnitMax;
		public int FriendMax;
		public DateTime Created;
		public DateTime LastLogin;

		public int LoginDays;
		public int NonstopLoginDays;
		public long FriendPointGained;
		public long GoldGained;

		public readonly List<ApiUserUnit> Units = new List<ApiUserUnit>();
		public readonly List<ApiUnitTeam> Decks = new List<ApiUnitTeam>();
		/// <summary>Other user's oid to the link with them.</summary>
		public readonly Dictionary<long, FriendLink> Friends = new Dictionary<long, FriendLink>();
		public readonly List<ApiPostBoxData> Mails = new List<ApiPostBoxData>();
		public readonly Dictionary<int, StageRank> Clears = new Dictionary<int, StageRank>();
		/// <summary>Chapters whose all-clear reward was given.</summary>
		public readonly HashSet<int> ChapterRewards = new HashSet<int>();
		public readonly Dictionary<int, CollectionState> Collection = new Dictionary<int, CollectionState>();
		/// <summary>Achievement progress by counter name (see MailCommands).</summary>
		public readonly Dictionary<string, int> Counters = new Dictionary<string, int>();
		public readonly HashSet<int> AchievementsDone = new HashSet<int>();
		public readonly HashSet<string> WeeklyDone = new HashSet<string>();
		public readonly HashSet<int> EtcDone = new HashSet<int>();
		public int AttendanceCount;
		public DateTime AttendanceDay;
		public readonly List<Order> Orders = new List<Order>();
		/// <summary>The single-player game started and not yet ended.</summary>
		public GameRun Playing;

		// sync_result flags: raised when something changes, cleared when the client fetches it.
		public bool SyncAchieve;
		public bool SyncPostbox;
		public bool SyncFriend;
		public bool SyncCollection;

		public int Count(string counter)
		{
			int n;
			return Counters.TryGetValue(counter, out n) ? n : 0;
		}

		public ApiUserUnit Unit(long unitOid)
		{
			return Units.Find(u => u.unit_oid == unitOid);
		}
	}

	public class FriendLink
	{
		/// <summary>Complete: friends; Request: they asked this account; Wait: this account asked them.</summary>
		public FriendStatus Status;
		/// <summary>Relationship points from multi games played together.</summary>
		public int RsPoint;
	}

	/// <summary>A crystal purchase order: created by the pre-order, then cancelled or left open.</summary>
	public class Order
	{
		public string OrderNo;
		public int ProductNo;
		public int PurchaseSystem;
		public DateTime Created;
		public bool Cancelled;
		/// <summary>Set only by a verified payment, which the unpaid store stand-in never gives.</summary>
		public bool Paid;
	}

	/// <summary>A started game: the stage, the team and what the battle was given.</summary>
	public class GameRun
	{
		public long Index;
		public int StageId;
		public long DeckOid;
		public long HelperOid;
		public int HelperCharId;
		public List<long> UnitOids = new List<long>();
		public List<ApiGameData> Rounds = new List<ApiGameData>();
		public List<List<ApiLootData>> Loot = new List<List<ApiLootData>>();
		public ApiClearGameLootData ClearLoot = new ApiClearGameLootData();
		public ApiBonusGameLootData Bonus = new ApiBonusGameLootData();
		public bool Multi;
		public string RoomKey;
	}

	/// <summary>A multiplayer room waiting for or playing one game.</summary>
	public class Room
	{
		public string Key;
		public long Owner;
		public int StageId;
		public int ChannelId;
		public int Password;
		public readonly List<ApiMultiRoomPlayer> Players = new List<ApiMultiRoomPlayer>();
		/// <summary>The owner's entry, or the first player's while the owner has none.</summary>
		public ApiMultiRoomPlayer OwnerPlayer { get { return Players.Find(p => p.player_oid == Owner) ?? Players[0]; } }
		/// <summary>The rounds and loot drawn at the first game start, the same for every player.</summary>
		public GameRun Drawn;
		public bool Started;
	}
}
