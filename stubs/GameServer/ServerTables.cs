// Stand-in for the game server's master data: the same table files the game loads
// (Resources/TableData/<RowClassName>.json) and its app config, read once at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStub
{
	/// <summary>The game's tables, with the lookups the commands need.</summary>
	public class ServerTables
	{
		readonly string tableDir;

		public readonly List<ExCharacterData> Characters;
		public readonly List<ExBoostStatData> BoostStats;
		public readonly List<ExMobStatData> MobStats;
		public readonly List<ExportUnitLevelExp> LevelExps;
		public readonly List<ExportUnitUltimateLevelExp> UltimateLevelExps;
		public readonly List<ExportUnitGradeCost> GradeCosts;
		public readonly List<ExportUnitEvolution> Evolutions;
		public readonly List<ExportUnitMutation> Mutations;
		public readonly List<ExportUnitOverLevel> OverLevels;
		public readonly List<ExportUserRank> Ranks;
		public readonly List<ExAreaData> Areas;
		public readonly List<ExChapterData> Chapters;
		public readonly List<ExStageData> Stages;
		public readonly List<ExRoundData> Rounds;
		public readonly List<ExMobEntry> MobEntries;
		/// <summary>The client's app config (stamina recharge, prices, limits), as the game reads it.</summary>
		public readonly AppConfig Config = new AppConfig();

		public ServerTables(string resourcesDir)
		{
			tableDir = Path.Combine(resourcesDir, "TableData");
			Characters = Load<ExCharacterData>();
			BoostStats = Load<ExBoostStatData>();
			MobStats = Load<ExMobStatData>();
			LevelExps = Load<ExportUnitLevelExp>();
			UltimateLevelExps = Load<ExportUnitUltimateLevelExp>();
			GradeCosts = Load<ExportUnitGradeCost>();
			Evolutions = Load<ExportUnitEvolution>();
			Mutations = Load<ExportUnitMutation>();
			OverLevels = Load<ExportUnitOverLevel>();
			Ranks = Load<ExportUserRank>();
			Areas = Load<ExAreaData>();
			Chapters = Load<ExChapterData>();
			Stages = Load<ExStageData>();
			Rounds = Load<ExRoundData>();
			MobEntries = Load<ExMobEntry>();

			string config = Directory.Exists(resourcesDir)
				? Directory.GetFiles(resourcesDir, "ExportAppConfigs.json", SearchOption.AllDirectories).FirstOrDefault()
				: null;
			if (config != null)
			{
				JObject root = JObject.Parse(File.ReadAllText(config));
				JToken values = root["appConfig"] ?? root;
				JsonConvert.PopulateObject(values.ToString(), Config);
			}
		}

		List<T> Load<T>()
		{
			string path = Path.Combine(tableDir, typeof(T).Name + ".json");
			if (!File.Exists(path))
				return new List<T>();
			return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
		}

		public ExCharacterData Character(int charId)
		{
			return Characters.Find(c => c.char_id == charId);
		}

		public ExBoostStatData Boost(int charId)
		{
			return BoostStats.Find(b => b.characterId == charId);
		}

		public ExMobStatData MobStat(int mobId)
		{
			return MobStats.Find(m => m.id == mobId);
		}

		public ExportUserRank Rank(int level)
		{
			return Ranks.Find(r => r.level == level);
		}

		public ExportUnitGradeCost GradeCost(CharacterGrade grade)
		{
			return GradeCosts.Find(g => g.grade == grade);
		}

		/// <summary>The grade's level rows in level order.</summary>
		public List<ExportUnitLevelExp> LevelRows(CharacterGrade grade)
		{
			return LevelExps.Where(r => r.grade == grade).OrderBy(r => r.level).ToList();
		}

		public List<ExportUnitUltimateLevelExp> UltimateRows(CharacterGrade grade)
		{
			return UltimateLevelExps.Where(r => r.grade == grade).OrderBy(r => r.level).ToList();
		}

		public ExportUnitEvolution Evolution(int evolutionId)
		{
			return Evolutions.Find(e => e.evolution_id == evolutionId);
		}

		public ExportUnitOverLevel OverLevel(int overLevelId, int levelUpgrade)
		{
			return OverLevels.Find(o => o.overlevel_id == overLevelId && o.level_upgrade == levelUpgrade);
		}

		public ExStageData Stage(int stageId)
		{
			return Stages.Find(s => s.id == stageId);
		}

		public ExChapterData Chapter(int chapterId)
		{
			return Chapters.Find(c => c.id == chapterId);
		}

		public ExAreaData Area(int areaId)
		{
			return Areas.Find(a => a.id == areaId);
		}

		public List<ExStageData> StagesOfChapter(int chapterId)
		{
			return Stages.Where(s => s.chapterId == chapterId).OrderBy(s => s.no).ToList();
		}

		public List<ExRoundData> RoundsOfStage(int stageId)
		{
			return Rounds.Where(r => r.stageId == stageId).OrderBy(r => r.round).ToList();
		}

		public ExMobEntry MobEntry(int id)
		{
			return MobEntries.Find(m => m.id == id);
		}
	}
}
