/*
 * Shows one special dungeon entry: the target chapter's name, its boss unit's icon, element, grade
 * and name, a completion badge and the time left until close. SetSpecialChapter stores the dungeon
 * and passes its target chapter to SetChapterData. SetChapterData fills the boss widgets and picks
 * a ChapterState, and SetChapterState then sets only the badge sprite and pulse. Clicks go to
 * onClick with this item.
 */
using System;
using UnityEngine;

public class UISpecialItem : MonoBehaviour
{
	public enum ChapterState
	{
		Lock = 0,
		New,
		Clear,
		Perfect,
	}
	
	UITexture				ui_unit_icon;
	UISprite				bg_icon;
	UISprite				ui_grade;
	UISprite				ui_property;
	UISprite				ui_new;
	UILabel					ui_event_time;
	UILabel					ui_unit_name;
	UILabel					ui_chapter_name;

	ApiSpecialDungeon		specialData;
	
	public System.Action<UISpecialItem> onClick;
	
	/// <summary>
	/// ChapterInfo returns null instead of throwing when no dungeon is stored.
	/// </summary>
	public ExChapterData ChapterInfo { get { return specialData == null ? null : specialData.targetChapter; } }
    public ApiSpecialDungeon SpecialDataInfo { get { return specialData; } }
    
	void Awake()
	{
		Transform trans = transform;
		
		ui_unit_icon	= trans.FindChild( "ui_unit/ui_icon" ).GetComponent< UITexture >();
		bg_icon 		= trans.FindChild( "ui_unit/bg_icon" ).GetComponent< UISprite >();
		ui_grade		= trans.FindChild( "ui_unit/ui_grade" ).GetComponent< UISprite >();		
		ui_property		= trans.FindChild( "ui_unit/ui_property" ).GetComponent< UISprite >();
		ui_new			= trans.FindChild( "ui_new" ).GetComponent< UISprite >();
		ui_unit_name	= trans.FindChild( "ui_unit_name" ).GetComponent< UILabel >();
		ui_chapter_name	= trans.FindChild( "ui_chapter_name" ).GetComponent< UILabel >();
		ui_event_time	= trans.FindChild( "ui_event_time" ).GetComponent< UILabel >();
	}
	
	void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

    public void SetSpecialChapter(ApiSpecialDungeon specialDungeon, bool eventUI = true)
	{
		specialData = specialDungeon;
		
		// A null dungeon resets the widgets to the no-chapter, locked look and hides the timer.
		if (specialData == null)
		{
            SetChapterData(null);
			ui_event_time.gameObject.SetActive( false );
			return;
		}

		// eventUI only toggles the timer's visibility; the text below is computed either way.
		ui_event_time.gameObject.SetActive( eventUI );
		SetChapterData(specialData.targetChapter);
		
		// Time left until close_date. With 2 days 4 h 9 min the text is the exp_forward game text
		// followed by "2d 04:09"; under a day only hh:mm follows the prefix.
		TimeSpan endTime = specialData.close_date.Subtract(Singleton<TimeManager>.Instance.Now);

        if( endTime.Days > 0 )
     	{
			ui_event_time.text = string.Format( "{0} {1}d {2:00}:{3:00}", DataManager.Instance.GetGameText("exp_forward"), endTime.Days, endTime.Hours, endTime.Minutes );
        }
        else
        {
          	ui_event_time.text = string.Format( "{0} {1:00}:{2:00}", DataManager.Instance.GetGameText("exp_forward"), endTime.Hours, endTime.Minutes );
        }
	}

	void SetChapterData(ExChapterData chapterData)
	{
		// The chapter name label is not touched in this branch, so it keeps the previous chapter's
		// name.
		if (chapterData == null)
		{
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_grade.spriteName = null;
			ui_unit_name.text = null;
			SetChapterState(ChapterState.Lock);
			return;
		}
		
		DataManager dataMgr = DataManager.Instance;
		
		ExCharacterData bossunit = null;
		// A boss id of 0 or less skips the lookup. With no boss, the background icon stands in for
		// the unit picture and the other boss fields are cleared.
		if (chapterData.boss_unit_id > 0)
		{
			bossunit = dataMgr.GetExportCharacter(chapterData.boss_unit_id);
		}

		if (bossunit == null)
		{
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_grade.spriteName = null;
			ui_unit_name.text = null;
		}
		else
		{
			ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(bossunit.resourceData.resIcon);
			bg_icon.enabled = false;
			ui_property.spriteName = SpriteNameHelper.GetElementName(bossunit.element);
			ui_grade.spriteName = SpriteNameHelper.GetGradeName(bossunit.grade);
			// MakePixelPerfect first sets the grade sprite to its native size, and the 0.8 scale
			// is then applied on top of that.
			ui_grade.MakePixelPerfect ();
			ui_grade.transform.localScale = new Vector3 (0.8f, 0.8f);
			ui_unit_name.text = bossunit.name;
		}

		ui_chapter_name.text = chapterData.name;
		
		// Perfect is checked before Clear. Locked chapters get no badge at all.
		if (chapterData.IsUnlock)
		{
			if (chapterData.IsStageAllPerfect)
			{
				SetChapterState(ChapterState.Perfect);
			}
			else if (chapterData.IsStageAllClear)
			{
				SetChapterState(ChapterState.Clear);
			}
			else
			{
				SetChapterState(ChapterState.New);
			}
		}
		else
		{
			SetChapterState(ChapterState.Lock);
		}
	}

	void SetChapterState(ChapterState state)
	{
		// The pulse is stopped and alpha reset before each state, so a badge left faded by New
		// becomes fully visible. Only New restarts the pulse.
		TweenAlpha ta = ui_new.GetComponent< TweenAlpha >();
		ta.enabled = false;
		ui_new.alpha = 1;
		
		if (state == ChapterState.Lock)
		{
			ui_new.gameObject.SetActive(false);
			return;
		}
		
		ui_new.gameObject.SetActive(true);

		if (state == ChapterState.Clear)
		{
			ui_new.spriteName = "quest_icon_clear";
		}
		else if (state == ChapterState.Perfect)
		{
			ui_new.spriteName = "quest_icon_perfect";
		}
		else if (state == ChapterState.New)
		{
			ui_new.spriteName = "quest_icon_new";
			ta.enabled = true;
		}
		
		ui_new.MakePixelPerfect();
	}
}
