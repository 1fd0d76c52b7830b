/*
 * Tracks one unit's combat statistics at three levels: lifetime totals, current counters that
 * Reset clears, and maxima of those counters. Every property setter clamps negative values to 0.
 * The Record methods add to the total and the current counter together, then raise the matching
 * maximum. The constructor runs Initialize, and JSON writes each property under a short key.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace VELRALIX
{
    namespace Game
    {
        [System.Serializable]
        public class UnitFeedbackData
        {
            /// <summary>
            /// Unity serializes these private fields, while Json.NET writes the properties marked
            /// with JsonProperty, so the two formats go through separate members.
            /// </summary>
            [SerializeField]
            private ObscuredLong totalAccumulatedDamage = 0;
            [SerializeField]
            private ObscuredLong accumulatedDamage = 0;
            [SerializeField]
            private ObscuredLong maxAccumulatedDamage = 0;
            [SerializeField]
            private ObscuredInt totalAcculatedHitCount = 0;
            [SerializeField]
            private ObscuredInt acculatedHitCount = 0;
            [SerializeField]
            private ObscuredInt maxAcculatedHitCount = 0;
            [SerializeField]
            private ObscuredInt acculatedSlingShotHitCount = 0;
            [SerializeField]
            private ObscuredInt totalKillCount = 0;
            [SerializeField]
            private ObscuredInt killCount = 0;
            [SerializeField]
            private ObscuredInt maxKillCount = 0;
            [SerializeField]
            private ObscuredInt ultimateCount = 0;

            public UnitFeedbackData()
            {
                Initialize();
            }

            [JsonProperty("00")]
            public long TotalAccumulatedDamage
            {
                get
                {
                    return totalAccumulatedDamage;
                }

                // Clamping means a negative input stores 0 rather than a negative value; the same
                // rule holds for every setter below.
                set
                {
                    totalAccumulatedDamage = value > 0 ? value : 0;
                }
            }

            [JsonProperty("01")]
            public long AccumulatedDamage
            {
                get
                {
                    return accumulatedDamage;
                }

                set
                {
                    accumulatedDamage = value > 0 ? value : 0;
                }
            }

            [JsonProperty("02")]
            public long MaxAccumulatedDamage
            {
                get
                {
                    return maxAccumulatedDamage;
                }

                set
                {
                    maxAccumulatedDamage = value > 0 ? value : 0;
                }
            }

            [JsonProperty("10")]
            public int TotalAccumulatedHitCount
            {
                get
                {
                    return totalAcculatedHitCount;
                }

                set
                {
                    totalAcculatedHitCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("11")]
            public int AccumulatedHitCount
            {
                get
                {
                    return acculatedHitCount;
                }

                set
                {
                    acculatedHitCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("12")]
            public int MaxAccumulatedHitCount
            {
                get
                {
                    return maxAcculatedHitCount;
                }

                set
                {
                    maxAcculatedHitCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("13")]
            public int AccumulatedSlingShotHitCount
            {
                get
                {
                    return acculatedSlingShotHitCount;
                }

                set
                {
                    acculatedSlingShotHitCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("20")]
            public int TotalKillCount
            {
                get
                {
                    return totalKillCount;
                }

                set
                {
                    totalKillCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("21")]
            public int KillCount
            {
                get
                {
                    return killCount;
                }

                set
                {
                    killCount = value > 0 ? value : 0;
                }
            }

            [JsonProperty("22")]
            public int MaxKillCount
            {
                get
                {
                    return maxKillCount;
                }

                set
                {
                    maxKillCount = value > 0 ? value : 0;
                }
            }

            /// <summary>
            /// No method of this class other than this setter changes UltimateCount.
            /// </summary>
            [JsonProperty("30")]
            public int UltimateCount
            {
                get
                {
                    return ultimateCount;
                }

                set
                {
                    ultimateCount = value > 0 ? value : 0;
                }
            }

            /// <summary>
            /// Zeroes the totals, the current counters and MaxAccumulatedDamage;
            /// MaxAccumulatedHitCount, MaxKillCount and UltimateCount keep their values, which are
            /// 0 on a new instance.
            /// </summary>
            public void Initialize()
            {
                TotalAccumulatedDamage = 0;
                AccumulatedDamage = 0;
                MaxAccumulatedDamage = 0;

                TotalAccumulatedHitCount = 0;
                AccumulatedHitCount = 0;
                AccumulatedSlingShotHitCount = 0;

                TotalKillCount = 0;
                KillCount = 0;
            }

            /// <summary>
            /// Clears only the current counters; totals and maxima carry over, so each maximum
            /// records the largest value reached in any single period between resets.
            /// </summary>
            public void Reset()
            {
                AccumulatedDamage = 0;
                AccumulatedHitCount = 0;
                AccumulatedSlingShotHitCount = 0;
                KillCount = 0;
            }

            public void RecordDamage(int damage)
            {
                // Adds the int damage to both long counters; a negative damage lowers them, but
                // the setters stop at 0.
                TotalAccumulatedDamage += damage;
                AccumulatedDamage += damage;

                // With AccumulatedDamage 100, MaxAccumulatedDamage 150 and damage 70, the current
                // value becomes 170 and the maximum rises to 170.
                MaxAccumulatedDamage = AccumulatedDamage > MaxAccumulatedDamage ? AccumulatedDamage : MaxAccumulatedDamage;
            }

            public void RecordHitCount(int hitCount, bool slingShot)
            {
                // Every hit counts toward the general counters; sling-shot hits are also added to
                // their own counter, which has no total or maximum.
                TotalAccumulatedHitCount += hitCount;
                AccumulatedHitCount += hitCount;

                MaxAccumulatedHitCount = Mathf.Max(AccumulatedHitCount, MaxAccumulatedHitCount);

                if (slingShot)
                {
                    AccumulatedSlingShotHitCount += hitCount;
                }
            }

            /// <summary>
            /// Adds value to the total and current kill counts, then keeps the larger of current
            /// and maximum: with killCount 2, MaxKillCount 4 and value 3, both become 5.
            /// </summary>
            public void RecordMultiKill(int value)
            {
                TotalKillCount += value;
                killCount += value;
                MaxKillCount = Mathf.Max(killCount, MaxKillCount);
            }
        }
    }
}
