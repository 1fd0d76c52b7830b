/*
 * Draws three stat rows, attack, HP and speed, each as four stacked NGUI sprites whose drawRegion
 * width shows a value, plus three number labels. The four bars are the capacity, the base stat,
 * base plus boost, and that plus an upgrade gain. The SetUserCharacter and SetUserCharacterUpgrade
 * overloads reduce a character to base, boost, gain and cap per row and pass them to SetGageValue.
 * SetGageValue either snaps bars and labels, or tweens the bars with HOTween while counting the
 * labels toward their new values. InitUI must have run before any setter, since it fills every
 * array slot.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIMainStatGage : MonoBehaviour
{
    public enum GageStatType
    {
        Attack = 0,
        Hp,
        Speed
    }

    public enum GageColorType
    {
        None = 0,
        Change,
        Max,
    }

    private Transform transRoot = null;
    /// <summary>
    /// Per-row colors indexed by GageStatType. InitUI overwrites these and the two colors below
    /// with fixed values, so inspector settings are replaced.
    /// </summary>
    [SerializeField]
    private Color[] color_add_stat = new Color[3];
    [SerializeField]
    private Color color_change;
    [SerializeField]
    private Color color_max;

    /// <summary>
    /// Each array holds one entry per GageStatType, indexed by its int value 0 to 2.
    /// </summary>
    private UISprite[] ui_gage_max = new UISprite[3];
    private UISprite[] ui_gage_after = new UISprite[3];
    private UISprite[] ui_gage_add = new UISprite[3];
    private UISprite[] ui_gage_stat = new UISprite[3];
    private UILabel[] ui_stat_num = new UILabel[3];
    private UILabel[] ui_add_num = new UILabel[3];
    private UILabel[] ui_after_num = new UILabel[3];
    /// <summary>
    /// Last values written to the labels when a count animation finished or on a forced set; the
    /// next animation counts from these.
    /// </summary>
    private int[] stat_value = new int[3];
    private int[] add_value = new int[3];
    private int[] after_value = new int[3];

    private UserCharacter userCharacterData;

    public int GageWidthMax
    {
        set
        {
            // Widths under 10 are raised to 10. All four layers of every row get the same width so
            // their drawRegion fractions line up.
            int maxWidth = value < 10 ? 10 : value;

            for(int i=0; i< ui_gage_max.Length; i++)
            {
                ui_gage_max[i].width = maxWidth;
                ui_gage_after[i].width = maxWidth;
                ui_gage_add[i].width = maxWidth;
                ui_gage_stat[i].width = maxWidth;
            }
        }
    }

    public bool IsVisibleGageMax
    {
        set
        {
            for(int i=0; i< ui_gage_max.Length; i++)
                ui_gage_max[i].gameObject.SetActive(value);
        }
    }

    public bool IsVisibleGageAfter
    {
        set
        {
            for(int i=0; i< ui_gage_after.Length; i++)
            {
                ui_gage_after[i].gameObject.SetActive(value);
                ui_after_num[i].gameObject.SetActive(value);
            }
        }
    }

    public bool IsColorBlink
    {
        set
        {
            // Turns the TweenColor blink on the gain bar and its label on or off. It resets the
            // color to the tween's start so a stopped blink does not freeze mid-fade, and skips
            // components without a TweenColor.
            for (int i = 0; i < ui_gage_after.Length; i++)
            {
                TweenColor tweenColor = ui_gage_after[i].GetComponent<TweenColor>();
                if (tweenColor != null)
                {
                    tweenColor.enabled = value;
                    tweenColor.value = tweenColor.from;
                }
                
                tweenColor = ui_after_num[i].GetComponent<TweenColor>();
                if (tweenColor != null)
                {
                    tweenColor.enabled = value;
                    tweenColor.value = tweenColor.from;
                }
            }
        }
    }

    void Awake()
    {
        InitUI();
    }

    public void InitUI()
    {
        // The transRoot check makes the lookup run once, whether reached from Awake or called
        // earlier by another script. Each row is found by child name under this transform, with
        // the same child names inside every row.
        if (transRoot == null)
        {
            transRoot = transform;

            color_add_stat[0] = new Color(0.99607843f, 0.70980394f, 0.5019608f); // 공격력 스탯 
            color_add_stat[1] = new Color(0.8f, 1f, 0.5882353f);
            color_add_stat[2] = new Color(0.60784316f, 0.92941177f, 1f); 

            color_change = new Color(1f,0.5019608f,0.3882353f); // 상시상승
            color_max = new Color(1f, 0.8901961f, 0.26666668f); // 최대 추가 +% 수치 ffe344

            // 공격력
            int index = (int)GageStatType.Attack;
            Transform tran = transRoot.FindChild("ui_attack");
            ui_gage_max[index] = tran.FindChild("gage_max").GetComponent<UISprite>();
            ui_gage_after[index] = tran.FindChild("gage_after").GetComponent<UISprite>();
            ui_gage_add[index] = tran.FindChild("gage_add").GetComponent<UISprite>();
            ui_gage_stat[index] = tran.FindChild("gage_stat").GetComponent<UISprite>();
            ui_stat_num[index] = tran.FindChild("ui_stat_num").GetComponent<UILabel>();
            ui_add_num[index] = tran.FindChild("ui_add_num").GetComponent<UILabel>();
            ui_after_num[index] = tran.FindChild("ui_after_num").GetComponent<UILabel>();

            //체력
            index = (int)GageStatType.Hp;
            tran = transRoot.FindChild("ui_hp");
            ui_gage_max[index] = tran.FindChild("gage_max").GetComponent<UISprite>();
            ui_gage_after[index] = tran.FindChild("gage_after").GetComponent<UISprite>();
            ui_gage_add[index] = tran.FindChild("gage_add").GetComponent<UISprite>();
            ui_gage_stat[index] = tran.FindChild("gage_stat").GetComponent<UISprite>();
            ui_stat_num[index] = tran.FindChild("ui_stat_num").GetComponent<UILabel>();
            ui_add_num[index] = tran.FindChild("ui_add_num").GetComponent<UILabel>();
            ui_after_num[index] = tran.FindChild("ui_after_num").GetComponent<UILabel>();

            //스피드
            index = (int)GageStatType.Speed;
            tran = transRoot.FindChild("ui_speed");
            ui_gage_max[index] = tran.FindChild("gage_max").GetComponent<UISprite>();
            ui_gage_after[index] = tran.FindChild("gage_after").GetComponent<UISprite>();
            ui_gage_add[index] = tran.FindChild("gage_add").GetComponent<UISprite>();
            ui_gage_stat[index] = tran.FindChild("gage_stat").GetComponent<UISprite>();
            ui_stat_num[index] = tran.FindChild("ui_stat_num").GetComponent<UILabel>();
            ui_add_num[index] = tran.FindChild("ui_add_num").GetComponent<UILabel>();
            ui_after_num[index] = tran.FindChild("ui_after_num").GetComponent<UILabel>();

            Init();
        }
    }

    private void Init()
    {
        // Copies the attack row's capacity-bar width to all twelve bars, then snaps every row to
        // empty with no unit.
        GageWidthMax = ui_gage_max[0].width;
        SetUserCharacter(null, true);
    }

    public void SetUserCharacter(UserCharacter unit, bool is_force = false)
    {
        SetUserCharacterUpgrade(unit, 0, 0, 0, 0, 0, 0, is_force);
    }

    public void SetUserCharacterUpgrade(UserCharacter unit, UserCharacter after_unit, int add_attack, int add_hp, int add_distance, bool is_force = false)
    {
        int after_attack = 0;
        int after_hp = 0;
        int after_distance = 0;

        if (after_unit != null)
        {
            // Gains are differences between the two units, so unit must be set whenever after_unit
            // is: attack 1200 now and 1350 after gives 150.
            after_attack = after_unit.attack - unit.attack;
            after_hp = after_unit.hp - unit.hp;
            after_distance = after_unit.attackDistance - unit.attackDistance;
        }

        SetUserCharacterUpgrade(unit, add_attack, add_hp, add_distance, after_attack, after_hp, after_distance, is_force);
    }

    public void SetUserCharacterUpgrade(UserCharacter unit, int add_attack, int add_hp, int add_distance, 
        int after_attack, int after_hp, int after_distance, bool is_force = false)
    {
        userCharacterData = unit;

        float ani_time = 0.5f;

        // With no unit, every row shows empty against the default caps of 50,000, 50,000 and
        // 1,000, with plain colors.
        if (unit == null)
        {
            SetGageValue(GageStatType.Attack, 0, 0, 0, 50000, ani_time, is_force); //최대값 50,000
            SetGageValue(GageStatType.Hp, 0, 0, 0, 50000, ani_time, is_force); //최대값 50,000
            SetGageValue(GageStatType.Speed, 0, 0, 0, 1000, ani_time, is_force); //최대값 1,000
            SetGageColor(GageStatType.Attack, GageColorType.None);
            SetGageColor(GageStatType.Hp, GageColorType.None);
            SetGageColor(GageStatType.Speed, GageColorType.None);
            return;
        }

        // Base is the current stat minus its boost, and the boost segment is the current boost
        // plus any pending add. The cap is the origin stat plus the largest boost plus, when
        // DataManager has one, the level stat at the unit's final max level. Example: attack 3000
        // with 800 boost and add 200 gives base 2200 and a boost segment of 1000.
        int boost_attack = unit.boostAttackValue;
        int boost_hp = unit.boostHpValue;
        int boost_distance = unit.boostDistanceValue;

        int max_attack = unit.Origin.characterStat.attack;
        int max_hp = unit.Origin.characterStat.hp;
        int max_distance = unit.Origin.characterStat.distance;

        max_attack += unit.Origin.max_boost_attack;
        max_hp += unit.Origin.max_boost_hp;
        max_distance += unit.Origin.max_boost_distance;

        ExportUnitLevelStat uls = DataManager.Instance.GetUnitLevelStat(unit.GetMaxLevelFinal(), unit.grade, unit.job);
        if (uls != null)
        {
            max_attack += uls.attack;
            max_hp += uls.hp;
            max_distance += uls.distance;
        }
        SetGageValue(GageStatType.Attack, unit.attack- boost_attack, boost_attack + add_attack, after_attack, max_attack, ani_time, is_force);
        SetGageValue(GageStatType.Hp, unit.hp- boost_hp, boost_hp + add_hp, after_hp, max_hp, ani_time, is_force);
        SetGageValue(GageStatType.Speed, unit.attackDistance- boost_distance, boost_distance + add_distance, after_distance, max_distance, ani_time, is_force);

        // A pending add marks the row as changing; otherwise a boost at or past the origin's boost
        // limit marks it as maxed.
        if (add_attack > 0)
            SetGageColor(GageStatType.Attack, GageColorType.Change);
        else if (boost_attack >= unit.Origin.max_boost_attack)
            SetGageColor(GageStatType.Attack, GageColorType.Max);
        else
            SetGageColor(GageStatType.Attack, GageColorType.None);

        if (add_hp > 0)
            SetGageColor(GageStatType.Hp, GageColorType.Change);
        else if (boost_hp >= unit.Origin.max_boost_hp)
            SetGageColor(GageStatType.Hp, GageColorType.Max);
        else
            SetGageColor(GageStatType.Hp, GageColorType.None);

        if (add_distance > 0)
            SetGageColor(GageStatType.Speed, GageColorType.Change);
        else if (boost_distance >= unit.Origin.max_boost_distance)
            SetGageColor(GageStatType.Speed, GageColorType.Max);
        else
            SetGageColor(GageStatType.Speed, GageColorType.None);
    }

    public void SetBoostUnitShowAddValue(UserCharacter boostUnit, ExBoostStatData boostStatData)
    {
        // The cap is set to stat plus add, so the boost bar reaches the row's full capacity width.
        // Every row uses the Change color.
        SetGageValue(GageStatType.Attack, boostUnit.attack, boostStatData.attack, 0, boostUnit.attack + boostStatData.attack, 0f);
        SetGageValue(GageStatType.Hp, boostUnit.hp, boostStatData.hp, 0, boostUnit.hp + boostStatData.hp, 0f);
        SetGageValue(GageStatType.Speed, boostUnit.attackDistance, boostStatData.distance, 0, boostUnit.attackDistance + boostStatData.distance, 0f);
        SetGageColor(GageStatType.Attack, GageColorType.Change);
        SetGageColor(GageStatType.Hp, GageColorType.Change);
        SetGageColor(GageStatType.Speed, GageColorType.Change);
    }

    private void SetNumberStat(GageStatType statType, int statValue)
    {
        ui_stat_num[(int)statType].text = string.Format("{0}", statValue);
    }

    private void SetNumberAdd(GageStatType statType, int addValue)
    {
        // With a unit, the shown boost is clamped to between 0 and the origin's limit for that
        // stat: +700 against a limit of 500 shows +500. Without a unit the raw value shows.
        if (userCharacterData != null)
        {
            int maxBoostValue = 0;
            switch (statType)
            {
                case GageStatType.Attack:
                    maxBoostValue = userCharacterData.Origin.max_boost_attack;
                    break;
                case GageStatType.Hp:
                    maxBoostValue = userCharacterData.Origin.max_boost_hp;
                    break;
                case GageStatType.Speed:
                    maxBoostValue = userCharacterData.Origin.max_boost_distance;
                    break;
            }

            ui_add_num[(int)statType].text = string.Format("+{0}", Mathf.Clamp(addValue, 0, maxBoostValue));
        }
        else
        {
            ui_add_num[(int)statType].text = string.Format("+{0}", addValue);
        }
    }

    private void SetNumberAfter(GageStatType statType, int afterValue)
    {
        ui_after_num[(int)statType].text = string.Format("+{0}", afterValue);
    }

    private void SetGageColor(GageStatType statType, GageColorType colorType)
    {
        int index = (int)statType;

        // Change paints bar and number in color_change. Max keeps the row color on the bar but
        // uses color_max for the number, and None uses the row color with a white number.
        if (colorType == GageColorType.Change)
        {
            ui_gage_add[index].color = color_change;
            ui_add_num[index].color = color_change;

        }
        else if (colorType == GageColorType.Max)
        {
            ui_gage_add[index].color = color_add_stat[index];
            ui_add_num[index].color = color_max;
        }
        else
        {
            ui_gage_add[index].color = color_add_stat[index];
            ui_add_num[index].color = Color.white;
        }
    }

    private void SetGageValue(GageStatType statType, int statValue, int addValue, int afterValue, int maxValue, float duration, bool is_force = false)
    {
        TweenParms tweenParms = null;
        int index = (int)statType;

        // Running tweens on this row's stat and boost sprites are killed first, so the new tweens
        // start from where those bars are now.
        HOTween.Kill(ui_gage_stat[index]);
        HOTween.Kill(ui_gage_add[index]);

        Vector4 draw_max = new Vector4(0, 0, 1f, 1f);
        float region_max = 1f;

        // gage_max, full gage
        if (statType == GageStatType.Attack)
        {
            // The capacity bar's width is the cap over a fixed scale: 50,000 for attack and HP and
            // 1,000 for speed. The other bars are fractions of the cap times that width. Example:
            // an attack cap of 25,000 gives width 0.5; base 10,000 ends at 0.4 × 0.5 = 0.2, and a
            // boost of 2,500 ends at 0.5 × 0.5 = 0.25.
            region_max = (float)maxValue / 50000f;
        }
        else if (statType == GageStatType.Hp)
        {
            region_max = (float)maxValue / 50000f;
        }
        else
        {
            region_max = (float)maxValue / 1000f;
        }
        
        draw_max.z = region_max;
        ui_gage_max[index].drawRegion = draw_max;

        // stat_value gage_stat
        Vector4 draw_stat = new Vector4(0, 0, 0, 1f);
        // Each fraction is clamped to [0,1], so values past the cap fill the capacity bar and stop
        // there.
        float region_stat = Mathf.Clamp01((float)(statValue + 0) / (float)maxValue) * region_max;

        // add_value gage_add
        Vector4 draw_add = new Vector4(0, 0, 0, 1f);
        float region_add = Mathf.Clamp01((float)(statValue + addValue) / (float)maxValue) * region_max;

        // after_value gage_after
        Vector4 draw_after = new Vector4(0, 0, 0, 1f);
        float region_after = Mathf.Clamp01((float)(statValue + addValue + afterValue) / (float)maxValue) * region_max;

        // Forced mode snaps bars and numbers at once and records the stat and boost numbers as
        // settled. Each label shows only when its value is above 0.
        if(is_force == true)
        {
            draw_stat.z = region_stat;
            ui_gage_stat[index].drawRegion = draw_stat;

            draw_add.z = region_add;
            ui_gage_add[index].drawRegion = draw_add;

            draw_after.z = region_after;
            ui_gage_after[index].drawRegion = draw_after;

            SetNumberStat(statType, statValue);
            SetNumberAdd(statType, addValue);
            SetNumberAfter(statType, afterValue);

            stat_value[index] = statValue;
            add_value[index] = addValue;

            ui_stat_num[index].enabled = statValue > 0 ? true : false;
            ui_add_num[index].enabled = addValue > 0 ? true : false;
            ui_after_num[index].enabled = afterValue > 0 ? true : false;

            return;
        }

        // gage_stat
        tweenParms = new TweenParms();
        draw_stat.z = region_stat;
        tweenParms.Prop("drawRegion", draw_stat); // stat_tween
        tweenParms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);

        if (statValue > 0)
        {
            ui_stat_num[index].enabled = true;

            // The label counts from the last settled value toward the target by the tween's
            // elapsed fraction: from 100 to 300 it shows 200 halfway. The settled value updates
            // only on completion, so a call that cuts this tween short counts from the older
            // value.
            tweenParms.OnUpdate((p_callbackData) =>
            {
                float pro = (p_callbackData.tween.elapsed / p_callbackData.tween.duration);
                float value = (statValue - stat_value[index]) * pro;
                int num = stat_value[index] + (int)value;

                SetNumberStat(statType, num);
            });
            tweenParms.OnComplete(() =>
            {
                stat_value[index] = statValue;
                SetNumberStat(statType, statValue);
            });
        }
        else
        {
            // A zero or negative target hides the label and resets the settled value without
            // counting.
            stat_value[index] = 0;
            ui_stat_num[index].enabled = false;
        }
        
        HOTween.To(ui_gage_stat[index], duration, tweenParms);


        // gage_add
        tweenParms = new TweenParms();
        draw_add.z = region_add;
        tweenParms.Prop("drawRegion", draw_add); // stat_tween
        tweenParms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);

        if (addValue > 0)
        {
            ui_add_num[index].enabled = true;

            tweenParms.OnUpdate((p_callbackData) =>
            {
                float pro = (p_callbackData.tween.elapsed / p_callbackData.tween.duration);
                float value = (addValue - add_value[index]) * pro;
                int num = add_value[index] + (int)value;

                SetNumberAdd(statType, num);
            });
            tweenParms.OnComplete(() =>
            {
                add_value[index] = addValue;
                SetNumberAdd(statType, addValue);
            });
        }
        else
        {
            add_value[index] = 0;
            ui_add_num[index].enabled = false;
        }

        HOTween.To(ui_gage_add[index], duration, tweenParms);


        // gage_after
        if (ui_gage_after[index].gameObject.activeSelf)
        {
            tweenParms = new TweenParms();
            draw_after.z = region_after;
            tweenParms.Prop("drawRegion", draw_after); // stat_tween
            tweenParms.Ease(Holoville.HOTween.EaseType.EaseOutCubic);

            if (afterValue > 0)
            {
                ui_after_num[index].enabled = true;

                tweenParms.OnUpdate((p_callbackData) =>
                {
                    float pro = (p_callbackData.tween.elapsed / p_callbackData.tween.duration);
                    float value = (afterValue - after_value[index]) * pro;
                    int num = after_value[index] + (int)value;

                    SetNumberAfter(statType, num);
                });
                tweenParms.OnComplete(() =>
                {
                    after_value[index] = afterValue;
                    SetNumberAfter(statType, afterValue);
                });
            }
            else
            {
                after_value[index] = 0;
                ui_after_num[index].enabled = false;
            }

            HOTween.To(ui_gage_after[index], duration, tweenParms);
        }
    }

}
