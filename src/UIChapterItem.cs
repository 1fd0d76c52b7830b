/*
 * Drives one chapter entry in a list. SetChapterData stores the chapter, shows its name and hides
 * the event timer. It then maps the chapter's unlock and completion flags to a ChapterState, which
 * SetChapterState turns into a badge sprite, accent visibility and icon tint. For event chapters,
 * SetEventDungeon stores the dungeon and shows its remaining time; it must come after
 * SetChapterData, which hides the timer again. Clicks are forwarded to onClickItem with the item
 * itself.
 */
using UnityEngine;

public class UIChapterItem : MonoBehaviour
{
	public enum ChapterState
	{
		Lock = 0,
		New,
		Clear,
		Perfect,
	}

	UISprite				ui_icon;
	UISprite				ui_mark;
	UISprite				ui_accent;
	UISprite				ui_new;
	UILabel					ui_name;
	UILabel					ui_event_time;

	ChapterState			itemState;
	ExChapterData			chapterInfo;
	public ApiSpecialDungeon		eventInfo;

	public System.Action<UIChapterItem> onClickItem;
    
	public ExChapterData ChapterInfo { get { return chapterInfo; } }

	void Awake()
	{
		Transform trans = transform;

		// Each child is found by path and then queried for a component, so a renamed or missing
		// child makes Awake throw a NullReferenceException.
		ui_icon			= trans.FindChild( "ui_icon" ).GetComponent< UISprite >();
		ui_mark			= trans.FindChild( "ui_icon/ui_mark" ).GetComponent< UISprite >();
		ui_accent		= trans.FindChild( "ui_accent" ).GetComponent< UISprite >();
		ui_new			= trans.FindChild( "ui_new" ).GetComponent< UISprite >();
		ui_name			= trans.FindChild( "ui_name" ).GetComponent< UILabel >();
		ui_event_time	= trans.FindChild( "ui_event_time" ).GetComponent< UILabel >();
	}

	void OnClick()
	{
		if (onClickItem != null)
		{
			onClickItem(this);
		}
	}

	public void SetChapterData(ExChapterData chapterData)
	{
		chapterInfo = chapterData;
        
        // A null chapter is stored, but the widgets keep whatever they showed before, including
        // the previous state.
        if (chapterInfo == null)
        {
            return;
        }

		ui_name.text = chapterInfo.name;
        ui_event_time.gameObject.SetActive( false );

		// Perfect is tested before Clear, so a chapter whose stages are all perfect gets the
		// perfect badge even though it is also all clear. Locked chapters skip both checks.
		if (chapterInfo.IsUnlock)
		{
			if (chapterInfo.IsStageAllPerfect)
			{
				SetChapterState(ChapterState.Perfect);
			}
			else if (chapterInfo.IsStageAllClear)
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
    
    public void SetEventDungeon( ApiSpecialDungeon specialData )
	{
        eventInfo = specialData;
        ui_event_time.gameObject.SetActive( true );

        // Remaining time is close_date minus the TimeManager clock. With 1 day 3 h 5 min the label
        // reads "Event 1d 03:05"; under one day only hours and minutes show, e.g. "Event 05:07".
        // The text is set once here and not refreshed.
        System.TimeSpan endTime = eventInfo.close_date.Subtract(Singleton<TimeManager>.Instance.Now);
        if (endTime.Days > 0)
        {
            ui_event_time.text = string.Format("Event {0}d {1:00}:{2:00}", endTime.Days, endTime.Hours, endTime.Minutes);
        }
        else
        {
            ui_event_time.text = string.Format("Event {0:00}:{1:00}", endTime.Hours, endTime.Minutes);
        }
	}

	public ChapterState GetChapterState()
	{
		return itemState;
	}

	void SetChapterState(ChapterState state)
	{
		Color guideColor = new Color(17.0f / 255.0f, 97.0f / 255.0f, 157.0f / 255.0f);
		Color lockColor = new Color(93.0f / 255.0f, 93.0f / 255.0f, 93.0f / 255.0f);

		itemState = state;
		// On every call the pulse tween is stopped and alpha is reset to 1, so a badge left
		// mid-fade by an earlier New state is fully visible in the other states. Only New turns
		// the tween back on.
		TweenAlpha ta = ui_new.GetComponent< TweenAlpha >();
		ta.enabled = false;
		ui_new.alpha = 1;

		// Lock hides the badge and the accent, greys the icon and returns before MakePixelPerfect,
		// since no sprite is shown.
		if (itemState == ChapterState.Lock)
		{
			ui_new.gameObject.SetActive(false);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = lockColor;
			ui_mark.color = lockColor;
			return;
		}
		else if (itemState == ChapterState.Clear)
		{
			ui_new.gameObject.SetActive(true);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = lockColor;
			ui_mark.color = lockColor;
			ui_new.spriteName = "quest_icon_clear";
		}
		else if (itemState == ChapterState.Perfect)
		{
			ui_new.gameObject.SetActive(true);
			ui_accent.gameObject.SetActive(false);
			ui_icon.color = lockColor;
			ui_mark.color = lockColor;
			ui_new.spriteName = "quest_icon_perfect";
		}
		else if (itemState == ChapterState.New)
		{
			ui_new.gameObject.SetActive(true);
			// Only New shows the accent and uses the blue guide tint. Clear and Perfect share the
			// grey lock tint and differ only in their badge sprite.
			ui_accent.gameObject.SetActive(true);
			ui_icon.color = guideColor;
			ui_mark.color = guideColor;
			ui_new.spriteName = "quest_icon_new";
			ta.enabled = true;
		}

		// Resizes the badge to the native size of the sprite just assigned.
		ui_new.MakePixelPerfect();
	}
}
