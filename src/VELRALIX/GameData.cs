/*
 * Serializable holders for one game session's state: turn and round counters, stage data, lists of
 * game and loot data, the item pool the user can draw from, and item spawn settings.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

namespace VELRALIX
{
    namespace Game
    {
        [Serializable]
        public class GameData
        {
            public int currentTurn; // 현재 턴
            public int currentTurnInRound; // 현재 라운드의 턴
            /// <summary>
            /// Both round counters start at 1 and both card counts at 0.
            /// </summary>
            public ObscuredInt currentRound = 1;
            public ObscuredInt finalRound = 1;
            public ObscuredInt normalCardCount = 0;
            public ObscuredInt specialCardCount = 0;
            public ObscuredLong gameDataIndex;

            public ExStageData stageData; // 현재 게임 스테이지 데이터
            public ExPosition currentExportPositionData;

            // 유저가 뽑을 수 있는 아이템
            public RandomSelect<GameItemData> randomSelectGameItemData = new RandomSelect<GameItemData>();

            public List<ApiGameData> gameDataList;
            public List<List<ApiLootData>> lootDataList;
            public List<List<int>> lootGameItemDataList;

            // 아이템 스폰과 관련된 정보
            public GameItemSpawnData gameItemSpawnData;

            // 아이템을 스폰할 턴
            public int gameItemSpawnTurn;

            // 스폰 위치
            public List<Vector2> spawnPositionList;
        }

        [Serializable]
        public class GameItemSpawnData
        {
            /// <summary>
            /// JSON uses these short keys instead of the field names, so renaming a field leaves
            /// the format intact but changing a key does not.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("00")]
            public int itemId;

            [Newtonsoft.Json.JsonProperty("01")]
            public int spawnIndex;
        }
    }
}
