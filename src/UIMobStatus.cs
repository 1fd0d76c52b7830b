/*
 * Draws a floating status plate for one unit: an element icon, an HP bar with a delayed trailing
 * fill, a turn number label and status-effect icons. Assigning TargetUnit sets everything up. It
 * applies boss mode, the element and the HP, hands the unit to the status-effect view, and starts
 * a per-frame coroutine that keeps the plate under the unit on screen. Outside code then pushes
 * later changes through SetHP, SetTrunNumber and the effect methods.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIMobStatus : MonoBehaviour
{
	static public Dictionary<CharacterElement, string> elementSpriteDic;
	static public Dictionary<CharacterElement, string> elementBossSpriteDic;

	/// <summary>
	/// Fills both lookup tables once per type. The Element setter indexes them directly, so an
	/// element missing here would throw KeyNotFoundException.
	/// </summary>
	static UIMobStatus()
	{
		if(elementSpriteDic == null)
		{
			elementSpriteDic = new Dictionary<CharacterElement, string>(5);
			elementSpriteDic[CharacterElement.FIRE] = "single_monster-turn-slot_fire";
			elementSpriteDic[CharacterElement.WATER] = "single_monster-turn-slot_water";
			elementSpriteDic[CharacterElement.TREE] = "single_monster-turn-slot_tree";
			elementSpriteDic[CharacterElement.LIGHT] = "single_monster-turn-slot_light";
			elementSpriteDic[CharacterElement.DARK] = "single_monster-turn-slot_night";
		}

		if(elementBossSpriteDic == null)
		{
			elementBossSpriteDic = new Dictionary<CharacterElement, string>(5);
			elementBossSpriteDic[CharacterElement.FIRE] = "icon_boss_f";
			elementBossSpriteDic[CharacterElement.WATER] = "icon_boss_w";
			elementBossSpriteDic[CharacterElement.TREE] = "icon_boss_t";
			elementBossSpriteDic[CharacterElement.LIGHT] = "icon_boss_l";
			elementBossSpriteDic[CharacterElement.DARK] = "icon_boss_n";
		}
	}

	public CharacterElement Element
	{
		get { return element;}
		set
		{
			element = value;
			string spriteName = boss ? elementBossSpriteDic[element] : elementSpriteDic[element];
			// MakePixelPerfect resizes the widget to the sprite's native size, so it runs only
			// when the sprite name actually changes.
			if(!spriteName.Equals(cachedElementSprite.spriteName))
			{
				cachedElementSprite.spriteName = spriteName;
				cachedElementSprite.MakePixelPerfect();
			}
		}
	}

	public Unit TargetUnit
	{
		get { return targetUnit;}
		set
		{
			targetUnit = value;
			// Stop the loop started for the previous target so only one UpdatePosition runs.
			if(positionRoutine != null)
			{
				StopCoroutine(positionRoutine);
				positionRoutine = null;
			}
			if(targetUnit != null)
			{
				// SetBoss must run before Element because the setter reads boss to choose the
				// table. maxHP is set before SetHP because the fill ratio divides by it.
				SetBoss(targetUnit.Mob.IsBoss);
				Element = targetUnit.Element;
				maxHP = targetUnit.HPMax;
				SetHP(targetUnit.HP);

				uiUnitGameStatusEffect.Owner = targetUnit;

				positionRoutine = StartCoroutine(UpdatePosition());
			}
		}
	}

	public float maxHP; 
	public float currentHP; 

	public UISlider uiSlider;
	public UILabel uiLabel;
	
	public UISprite middleSprite;
	public UISprite cachedElementSprite;
	public UISprite attackPattern;
	
	private Tweener hpTweener;
	private bool boss;

	[SerializeField] private CharacterElement element;

	[SerializeField] protected Unit targetUnit;
	[SerializeField] private UIUnitGameStatusEffect uiUnitGameStatusEffect;

	private Vector3 targetOldPosition = Vector3.zero;
	private Coroutine positionRoutine;

	public int currentTurnNumber = -1;

	void Awake()
	{
		currentTurnNumber = 0;
		uiLabel.text = "0";
	}

	void OnDisable()
	{
		if(tweener != null)
		{
			tweener.Kill();
			tweener = null;
		}
	}

	void OnDestroy()
	{
		targetUnit = null;
		uiSlider = null;
		uiLabel = null;
	}

	private IEnumerator UpdatePosition()
	{
		while(true)
		{
			if(targetOldPosition != targetUnit.transform.position)
			{
				// The -0.4 world-unit offset places the plate below the unit before converting to
				// UI coordinates. The loop runs once per frame until TargetUnit is reassigned or
				// the component stops its coroutines.
				base.transform.position = GameUtil.worldToUIPoint(targetUnit.transform.position + new Vector3(0f, -0.4f, 0f));
				targetOldPosition = base.transform.position;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	Tweener tweener;
	public void SetTrunNumber(int turnNumber)
	{
		if(currentTurnNumber != turnNumber)
		{
			currentTurnNumber = turnNumber;
			uiLabel.text = turnNumber.ToString();
			// Completing the previous pop snaps the label to its final scale before the new 2 → 1
			// shrink starts from a known size.
			if(tweener != null)
				tweener.Complete();
			uiLabel.transform.localScale = new Vector3(2f, 2f, 1f);
			tweener = HOTween.To(uiLabel.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseOutCubic).OnComplete(()=>
			{
				uiLabel.transform.localScale = new Vector3(1f, 1f, 1f); 
				tweener = null;
			}));
		}
	}

	public void SetHP(int hp)
	{
		if(targetUnit != null)
		{
			maxHP = targetUnit.HPMax;

			if(currentHP != hp)
			{
				if(hpTweener != null && !hpTweener.isComplete)
					hpTweener.Complete();

				currentHP = hp;
				// Example: 3 HP out of 2000 gives 0.0015, which is raised to 0.002 so a nearly
				// dead unit still shows a sliver. Exactly 0 stays empty.
				float sliderValue = currentHP/maxHP;

				if(sliderValue != 0 && sliderValue < 0.002f)
				{
					sliderValue = 0.002f;
				}

				uiSlider.value = sliderValue;
				// The slider jumps to the new value at once, while middleSprite's fill follows
				// over 1 s after a 1 s delay, leaving a trailing strip. An unfinished trail is
				// completed first, so the next one starts from the previous value.
				hpTweener = HOTween.To(middleSprite, 1f, 
					new TweenParms().Prop("fillAmount", currentHP / maxHP).Delay(1f));
			}
		}
	}

	public void SetBoss(bool value)
	{
		boss = value;

		// For bosses, the element icon and turn label move to fixed offsets. Nothing moves them
		// back when value is false.
		if(boss)
		{
			TransformExtension.SetLocalPosition(cachedElementSprite.gameObject.transform, -42, -4, 0);
			TransformExtension.SetLocalPosition(uiLabel.gameObject.transform, -13, -20, 0);
		}
	}

	public void SetAttackPatternSprite(string spriteName)
	{
		attackPattern.spriteName = spriteName;
	}

	public void AddGameStatusEffect(GameStatusEffectType type)
	{
		uiUnitGameStatusEffect.AddGameStatusEffect(type);
	}

	public void RemoveGameStatusEffect(GameStatusEffectType type)
	{
		uiUnitGameStatusEffect.RemoveGameStatusEffect(type);
	}
}
