/*
 * Slot widget for one unit: it shows the unit's icon, skill element icon and SP bar, ultimate and
 * glow effects, a name, a count label and status-effect icons. Assigning Owner loads the images
 * and passes the unit to the status-effect component. Press and click messages drive the two
 * coroutine callbacks. A press held for 0.4 seconds fires onPressItem with true, release fires it
 * with false, and a click fires onClickItem only when the press was shorter than that.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// UI user status.
/// </summary>
public class UIUserStatus : MonoBehaviour
{
	/// <summary>
	/// Both callbacks return coroutines, which this component starts with StartCoroutine.
	/// </summary>
	public delegate IEnumerator OnClickItem(UIUserStatus uiUserStatus);

	public delegate IEnumerator OnPressItem(UIUserStatus uiUserStatus, bool isPressed);

	public UITexture unit_icon;

	public UISprite grade_icon;

	public UISprite element_icon;

	public UISprite slotBg;

	public GameObject frameGlow;

	public GameObject frameGlowFX;

	public GameObject ultimate;

	public GameObject ultimateFX;

	public GameObject nameWindow;

	public UILabel labelName;

	public UILabel lableCount;

	public UIUnitGameStatusEffect uiUnitGameStatusEffect;

	[SerializeField]
	private Unit owner;

	/// <summary>
	/// Serialized so Awake can apply a value set in the inspector through SetSpValue.
	/// </summary>
	[SerializeField]
	private int _unit_sp_value;

	public OnClickItem onClickItem;

	public OnPressItem onPressItem;

	public UIProgressBar ui_sp_1st_progress_bar;

	public UIProgressBar ui_sp_2nd_progress_bar;

	private bool pressed;

	private float pressedTime;

	private Tweener tweener_sp;

	/// <summary>
	/// The setter needs a non-null unit with resource and active skill data, because it reads them
	/// at once.
	/// </summary>
	public Unit Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
			unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(owner.resourceData.resIcon);
			element_icon.spriteName = owner.ActiveSkillData.SkillInfo.IconName;
			element_icon.MakePixelPerfect();
			uiUnitGameStatusEffect.Owner = owner;
		}
	}

	private void Awake()
	{
		SetSpValue(_unit_sp_value);
	}

	private void OnClick()
	{
		// The 0.4-second limit keeps a long press from also counting as a click; pressedTime is
		// reset on each press.
		if (onClickItem != null && pressedTime < 0.4f)
		{
			StartCoroutine(onClickItem(this));
		}
	}

	private void OnPress(bool isPressed)
	{
		pressed = isPressed;
		if (isPressed)
		{
			pressedTime = 0f;
			StartCoroutine(CheckPressTime());
		}
		else
		{
			// Release always reports false to onPressItem, so it must be assigned before the first
			// press ends.
			StartCoroutine(onPressItem(this, false));
			StopCoroutine(CheckPressTime());
		}
	}

	/// <summary>
	/// Adds frame time while the press lasts and fires onPressItem with true once at 0.4 seconds;
	/// if the press ends first, the loop exits without firing.
	/// </summary>
	private IEnumerator CheckPressTime()
	{
		while (true)
		{
			if (pressed)
			{
				if (pressedTime >= 0.4f)
				{
					StartCoroutine(onPressItem(this, true));
					break;
				}
				pressedTime += Time.deltaTime;
				yield return null;
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// SP is on a 0 to 100 scale. A running tween is completed first so two tweens never drive the
	/// bar at once. At 100 or more the ultimate effects show. A value of 50 tweens the first bar to
	/// 0.5 over half a second, while 0 snaps it to empty.
	/// </summary>
	public void SetSpValue(int sp_value, bool isAnimation = true)
	{
		_unit_sp_value = sp_value;
		if (tweener_sp != null && !tweener_sp.isComplete)
		{
			tweener_sp.Complete();
		}
		if (_unit_sp_value >= 100)
		{
			SetActiveUltimate(true);
		}
		else
		{
			SetActiveUltimate(false);
		}
		float value = (float)sp_value / 100f;
		if (_unit_sp_value == 0)
		{
			ui_sp_1st_progress_bar.value = 0f;
		}
		else
		{
			tweener_sp = HOTween.To(ui_sp_1st_progress_bar, 0.5f, new TweenParms().Prop("value", value));
		}
	}

	public void SetActiveFlameGlow(bool value)
	{
		frameGlow.SetActive(value);
		frameGlowFX.SetActive(value);
		if (value)
		{
			// The glowing background depends on the owner's element, so Owner must be set before
			// glow is turned on.
			string slotBgName = SpriteNameHelper.GetSlotBgName(Owner.Element);
			slotBg.spriteName = slotBgName;
		}
		else
		{
			slotBg.spriteName = "slot_bg";
		}
	}

	public void SetActiveUltimate(bool value)
	{
		ultimate.SetActive(value);
		ultimateFX.SetActive(value);
	}

	public void SetActiveNameWindow(bool value)
	{
		nameWindow.SetActive(value);
	}

	public void SetName(string name)
	{
		// A null or empty name hides the label instead of showing blank text.
		if (string.IsNullOrEmpty(name))
		{
			labelName.gameObject.SetActive(false);
			return;
		}
		labelName.gameObject.SetActive(true);
		labelName.text = name;
	}

	public void SetActiveLabelCount(bool value)
	{
		lableCount.gameObject.SetActive(value);
	}

	public void SetLabelCountValue(int value)
	{
		lableCount.text = value.ToString();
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
