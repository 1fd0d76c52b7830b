/*
 * Fills and animates a panel describing a unit's ultimate skill. Awake looks up the labels and
 * icon under the child named Container, so the setters only work after Awake has run. SetUnitData
 * then copies the name, description, level and icon from the unit's skill data and shows the unit
 * in unitSlot. ShowUI and HideUI slide and fade the panel, and isUIView records which of them was
 * called last.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;

public class UIUltimateSkillWindow : MonoBehaviour
{
	UILabel labelName;
	UILabel labelDesc;
	UILabel labelLevel;
	UISprite spriteIconUltimateSkill;

	public bool isUIView = false;

	public Func<IEnumerator> onClickCancel;
	public UIUnitSlot unitSlot;

	private UIRect mRect;
	public UIRect cachedRect
	{
		get
		{
			// Caches the first UIRect found on this object, or failing that in its children. The
			// alpha tweens run on this rect.
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	void Awake()
	{
		isUIView = false;

		GameObject target = gameObject.FindChildGameObject("Container");

		labelName = target.FindComponentInChildren<UILabel>("skill_name");
		labelDesc = target.FindComponentInChildren<UILabel>("skill_desc");
		labelLevel = target.FindComponentInChildren<UILabel>("skill_level");
		spriteIconUltimateSkill = target.FindComponentInChildren<UISprite>("icon_ulti/icon");

		unitSlot.infoType = UIUnitSlot.InfoType.None;
	}

	public string SkillName { set { labelName.text = value; } }
	public string SkillDescription { set { labelDesc.text = value; } }
	public int SkillLevel { set { labelLevel.text = string.Format("[00DDFF]Lv[-] {0}", value); } }

	public string SkillIcon
	{
		set
		{
			spriteIconUltimateSkill.spriteName = value;
		}
	}

	public void OnClickCancelButton()
	{
		if (this.onClickCancel != null) StartCoroutine(this.onClickCancel());
	}

	public void SetUnitData(Unit unit)
	{
		// Without skill data nothing is updated, so the previous unit's text stays on the panel.
		if (unit != null && unit.UltimateSkillData != null)
		{
			SetCharacter(unit);

			SkillName = unit.UltimateSkillData.SkillName;
			SkillDescription = unit.UltimateSkillData.SkillDescription;
			SkillLevel = unit.UltimateSkillData.Level;
			SkillIcon = unit.UltimateSkillData.SkillInfo.IconName;

			unitSlot.SetUserCharacter(unit.userCharacter, true);
		}
	}

    CharacterGrade grade;
    CharacterElement element;
	public void SetCharacter(Unit unit)
	{
		grade = unit.Grade;
		element = unit.Element;
	}
	public void ShowUI()
	{
		isUIView = true;

		// The panel starts 700 units to the right and fully transparent, then moves to x = 0 and
		// fades in together over 0.15 s.
		this.transform.localPosition = new Vector3(700f, this.transform.localPosition.y, 0f);
		cachedRect.alpha = 0f;

		showTween = new Sequence();
		showTween.Append(HOTween.To(this.transform, 0.15f, new TweenParms().Prop("localPosition", new Vector3(0f, this.transform.localPosition.y, 0f))));
		showTween.Insert(0f, HOTween.To(cachedRect, 0.15f, new TweenParms().Prop("alpha", 1f)));
		showTween.Play();
	}

	public void HideUI()
	{
		isUIView = false;

		// Hiding during the slide-in completes it and then forces alpha to 0, so the panel
		// vanishes at once. Otherwise it fades out over 0.1 s.
		if(showTween != null && !showTween.isComplete)
		{
			showTween.Complete();
			showTween = null;
			cachedRect.alpha = 0f;
		}
		else
		{
			HOTween.To(cachedRect, 0.1f, new TweenParms().Prop("alpha", 0f));
		}
	}

	Sequence showTween;
}
