/*
 * Shows one status icon at a time over a unit and cycles through the active effects by fading the
 * sprite in and out. A lazily built table maps each displayable GameStatusEffectType to a sprite
 * name and keeps a count per type. Setting Owner rebuilds the counts from the unit's buff list,
 * and AddGameStatusEffect and RemoveGameStatusEffect adjust them. PlayAnimation picks the next
 * type with a positive count and runs a 1.5 second HOTween sequence whose last callback calls
 * PlayAnimation again, so the cycle keeps going until no count is positive and the sprite is
 * hidden. isPlay stops a second sequence from starting while one is running.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIUnitGameStatusEffect : MonoBehaviour
{
    public UISprite sprite;

    /// <summary>
    /// One row of the icon table. count is how many instances of the effect the unit has, and a row
    /// is only shown while count is above zero.
    /// </summary>
    public class UnitStatusIconInfo
    {
        public GameStatusEffectType type;
        public int count;
        public string spriteName;
    }

    /// <summary>
    /// Row whose icon is showing or was last shown. PlayAnimation uses its type as the point from
    /// which to pick the next icon, and clears it when nothing is left to show.
    /// </summary>
    [SerializeField]
    public UnitStatusIconInfo currentAnimationIconInfo = null;

    public List<UnitStatusIconInfo> unitStateIconInfoList = null;
    public List<UnitStatusIconInfo> UnitStateIconInfoList
    {
        get {
            // Built on first access so callers never see null. Types not listed here are ignored
            // by Add and Remove, because Find returns null for them.
            if(unitStateIconInfoList == null)
            {
                unitStateIconInfoList = new List<UnitStatusIconInfo>();
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.DamageFixed, spriteName = "icon_secondary_3" });
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.Silence, spriteName = "icon_secondary_5" });
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.AttackUp, spriteName = "icon_secondary_6" });
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.AttackDown, spriteName = "icon_secondary_7" });
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.MoveUp, spriteName = "icon_secondary_8" });
                unitStateIconInfoList.Add(new UnitStatusIconInfo { type = GameStatusEffectType.MoveDown, spriteName = "icon_secondary_9" });
            }
            return unitStateIconInfoList;
        }
    }

    public Sequence tweener = null;
    /// <summary>
    /// True while a sequence runs. PlayAnimation checks it first, so an AddGameStatusEffect call in
    /// the middle of a cycle doesn't start a second, overlapping sequence.
    /// </summary>
    public bool isPlay = false;

    private Unit owner = null;
    public Unit Owner
    {
        set
        {
            owner = value;
            // Counts are zeroed before the buff list is replayed, so switching units doesn't carry
            // over the previous unit's effects. Each buff adds one, so two buffs of one type give
            // a count of 2.
            Reset();
            for(int i =0; i < owner.buffList.Count; ++i)
            {
                AddGameStatusEffect(owner.buffList[i].Type);
            }
        }
    }

    void Awake()
    {
        sprite.spriteName = string.Empty;
    }

    public void OnEnable()
    {
        sprite.spriteName = string.Empty;
    }

    /// <summary>
    /// Killing the unfinished sequence keeps its final callback from restarting the cycle, and
    /// clearing isPlay lets the next PlayAnimation start fresh.
    /// </summary>
    public void OnDisable()
    {
        if (tweener != null && !tweener.isComplete)
        {
            tweener.Kill();
            tweener = null;
        }
        isPlay = false;
        sprite.spriteName = string.Empty;
    }

    public void Reset()
    {
        for(int i = 0; i < UnitStateIconInfoList.Count; ++i)
        {
            UnitStateIconInfoList[i].count = 0;
        }
    }

    public void AddGameStatusEffect(GameStatusEffectType type)
    {
        UnitStatusIconInfo info = UnitStateIconInfoList.Find(i=>i.type == type);
        if(info != null)
        {
            ++info.count;
            PlayAnimation();
        }
    }

    /// <summary>
    /// Only lowers the count and never below 0. The running cycle sees the change when its sequence
    /// ends and PlayAnimation picks again, so the icon can stay up for one more fade.
    /// </summary>
    public void RemoveGameStatusEffect(GameStatusEffectType type)
    {
        UnitStatusIconInfo info = UnitStateIconInfoList.Find(i => i.type == type);
        if(info != null)
        {
            info.count = Mathf.Max(0, info.count -= 1);
        }
    }
    
    public void PlayAnimation()
    {
        if (isPlay) return;        
        // No icon chosen yet, so start from the first row in list order whose count is positive.
        if(currentAnimationIconInfo == null)
        {
            var matchInfos = UnitStateIconInfoList.FindAll(i => i.count > 0);
            if(matchInfos != null && matchInfos.Count > 0)
            {
                var info = matchInfos[0];
                currentAnimationIconInfo = info;
                this.sprite.gameObject.SetActive(true);
                sprite.spriteName = currentAnimationIconInfo.spriteName;
                isPlay = true;
                tweener = new Sequence();

                // Timeline: 0.1 s hidden, 0.3 s fade in, 0.7 s fully visible, 0.3 s fade out, 0.1
                // s hidden, 1.5 s in all before the next pick.
                tweener.AppendCallback(() =>
                {
                    isPlay = true;
                    sprite.alpha = 0f;
                });
                tweener.AppendInterval(0.1f);
                tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 1.0f)));
                tweener.AppendInterval(0.7f);
                tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 0f)));
                tweener.AppendInterval(0.1f);
                // isPlay must be cleared before recursing, or the guard at the top of
                // PlayAnimation would return and the cycle would stop.
                tweener.AppendCallback(() =>
                {
                    isPlay = false;
                    PlayAnimation();
                });
                tweener.Play();
            }
            else
            {
                // Nothing active, so the sprite is hidden and no sequence starts. The cycle stays
                // idle until AddGameStatusEffect calls PlayAnimation again.
                currentAnimationIconInfo = null;
                sprite.spriteName = string.Empty;
                sprite.gameObject.SetActive(false);
            }
        }
        else
        {
            // Round-robin by enum value: active types numbered above the current one come first,
            // otherwise it wraps to those at or below it, and after the ascending sort the lowest
            // is taken. With active values 2, 5 and 7 and current 5, 7 is next; from 7 the set
            // wraps to 2, 5 and 7, and 2 is picked.
            var matchInfos = UnitStateIconInfoList.FindAll(i => 0 < i.count && (int)currentAnimationIconInfo.type < (int)i.type);
            if(matchInfos == null || matchInfos.Count == 0)
            {
                matchInfos = UnitStateIconInfoList.FindAll(i => i.count > 0 && !((int)currentAnimationIconInfo.type < (int)i.type));
            }
            if(matchInfos != null && matchInfos.Count >0)
            {
                matchInfos.Sort((a, b) =>
                {
                    int ret = ((int)a.type).CompareTo((int)b.type);
                    return ret;
                });
                var info = matchInfos[0];
                currentAnimationIconInfo = info;
                this.sprite.gameObject.SetActive(true);
                sprite.spriteName = currentAnimationIconInfo.spriteName;
                isPlay = true;
                tweener = new Sequence();

                tweener.AppendCallback(() =>
                {
                    isPlay = true;
                    sprite.alpha = 0f;
                });
                tweener.AppendInterval(0.1f);
                tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 1.0f)));
                tweener.AppendInterval(0.7f);
                tweener.Append(HOTween.To(sprite, 0.3f, new TweenParms().Prop("alpha", 0f)));
                tweener.AppendInterval(0.1f);
                tweener.AppendCallback(() =>
                {
                    isPlay = false;
                    PlayAnimation();
                });
                tweener.Play();                
            }
            else
            {
                // Reached once every count has dropped to zero, which ends the cycle.
                currentAnimationIconInfo = null;
                sprite.spriteName = string.Empty;
                sprite.gameObject.SetActive(false);
            }
        }
    }

}
