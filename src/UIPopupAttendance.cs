/*
 * Shows a ten-slot daily attendance board for the event held by AppManager, stamps the days
 * already attended and animates today's stamp once per day. Awake caches the ten reward slots by
 * path. Start then stores the event's day of year in encrypted player prefs, fills the title,
 * period and rewards, and runs the stamp coroutine. LastAttendanceDay and IsAttendance are static,
 * so callers can check whether the event's day differs from the stored one before calling
 * ShowPopupAttendance. The stamp animation plays only when that check was true at Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupAttendance : UIPopupBase {
	
	/// <summary>
	/// Widgets of one reward slot, looked up under rewards/item{n}.
	/// </summary>
	private class AttendanceItem 
	{
		public UISprite icon;
		public GameObject attendance_check;
		public UILabel name;
		public UILabel count;
		public TweenRotation bg_light;
		public GameObject tomorrow;
	}
	
	// 위젯
	UILabel title;
	UILabel period;
	UILabel day;
	
	List<AttendanceItem> attendanceList;
	AppManager appManager;
	ApiAttendanceEvent attendanceEventData;
	/// <summary>
	/// Captured in Start before the stored day is overwritten, so it tells whether this is the
	/// first showing for the event's day.
	/// </summary>
	bool IS_STEMP_ANI = false;

	// 마지막 접속 일 
	public static int LastAttendanceDay
	{
		// Reads the stored day of year from the encrypted AttendanceInfo pref; a missing, empty or
		// unparsable value gives 0.
		get 
		{ 
			int lastAttendanceDay = 0;
			if(lastAttendanceDay == 0) {
				var cryptText =AppManager.GetPlayerPrefsCrypt("AttendanceInfo");
				if(!string.IsNullOrEmpty(cryptText)) {
					int.TryParse(cryptText,out lastAttendanceDay);
				}
			}
			return lastAttendanceDay;
		}
		set
		{
			// Negative values are clamped to 0 before being stored as text.
			int attendanceDay = Mathf.Max(0,value);
			AppManager.SetPlayerPrefsCrypt("AttendanceInfo" , attendanceDay.ToString());
		}
	}

	public static bool IsAttendance
	{
		get {
			var attendanceEventData = Singleton<AppManager>.Instance.AttendanceEvent;
			// True when an event exists and its regdate day of year differs from the stored day.
			// For example, stored 45 with a regdate on day 46 gives true, and a second showing on
			// day 46 gives false. Only the day of year is compared, so the same day number in
			// another year also counts as already seen.
			if(attendanceEventData != null && attendanceEventData.regdate.DayOfYear != LastAttendanceDay)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Pushes the prefab and makes any popup message pop it, so every button result closes the
	/// popup.
	/// </summary>
	public static UIPopupAttendance ShowPopupAttendance()
	{
	
		var popup = UIPopupBase.Push("ui_popup_attendance") as UIPopupAttendance;
		popup.onPopupMessage = (popupbase) => { 
			UIPopupBase.Pop(popupbase);
		};
		return popup;
	}
	
	// Use this for initialization
	void Awake () {	
		Transform t = transform;	
		appManager = Singleton<AppManager>.Instance;
		attendanceEventData = Singleton<AppManager>.Instance.AttendanceEvent;
		title = t.FindChild("title").GetComponent<UILabel>();
		period = t.FindChild("period").GetComponent<UILabel>();
		day = t.FindChild("day").GetComponent<UILabel>();
		attendanceList = new List<AttendanceItem>();
		// Expects ten slots in the prefab; each path must exist, because the lookups are used
		// without null checks.
		for(int i = 0 ; i < 10; i++) {
			// Builds a template that keeps {0} for a second format. For example, i = 3 gives
			// rewards/item3/{0}, which later becomes rewards/item3/icon, rewards/item3/name and so
			// on.
			var rewardItemPath = string.Format("rewards/item{0}/{1}",i,"{0}");
			var item = new AttendanceItem();
			item.icon = t.FindChild(string.Format(rewardItemPath,"icon")).GetComponent<UISprite>();
			item.attendance_check = t.FindChild(string.Format(rewardItemPath,"attendance_check")).gameObject;
			item.name = t.FindChild(string.Format(rewardItemPath,"name")).GetComponent<UILabel>();
			item.count = t.FindChild(string.Format(rewardItemPath,"count")).GetComponent<UILabel>();
			item.bg_light = t.FindChild(string.Format(rewardItemPath,"bg/bg_light")).GetComponent<TweenRotation>();
			item.tomorrow = t.FindChild(string.Format(rewardItemPath,"tomorrow")).gameObject;
			attendanceList.Add(item);
		}
		
		UIEventListener.Get(t.FindChild("btn_ok").gameObject).onClick = OnClickBtnOk;
	}

	void OnClickBtnOk(GameObject go)
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		OnPopupOk();
	}
	
	// Use this for initialization
	void Start () {		
		// Must run before LastAttendanceDay is set below; otherwise IsAttendance would always be
		// false here and the stamp would never animate.
		IS_STEMP_ANI = IsAttendance;

		if(attendanceEventData != null)
		{
			LastAttendanceDay = attendanceEventData.regdate.DayOfYear;
		
			SetTitle();
			SetAttendanceInfo();
			
			StartCoroutine(SetStempIcon());
		}
	}
	
	//타이틀 셋팅
	void SetTitle()
	{
		ApiAttendance data = attendanceEventData.attendance;

		if( data != null ) {
			title.text = data.title;
			// Period reads year.month.day~year.month.day, with no zero padding.
			period.text = string.Format("{0}.{1}.{2}~{3}.{4}.{5}",
				                            data.schedule_sdate.Year,
				                            data.schedule_sdate.Month,
				                            data.schedule_sdate.Day,
				                            data.schedule_edate.Year,
				                            data.schedule_edate.Month,
				                            data.schedule_edate.Day
				                            );
			day.text = attendanceEventData.complete_count.ToString();
		}
	}
	
	//출석부 셋팅
	void SetAttendanceInfo()
	{		
		for(int i = 0 ; i < attendanceList.Count ; i++)
		{
			// Slots beyond the reward array keep their prefab content.
			if( !(attendanceEventData == null 
			      || attendanceEventData.reward == null
			      || attendanceEventData.reward.Length <= i) )
			{
				attendanceList[i].name.text = attendanceEventData.reward[i].days_comment;
				attendanceList[i].count.text = string.Format("x{0}",attendanceEventData.reward[i].days_reward_value);				
				switch((RewardType)attendanceEventData.reward[i].days_reward_type)
				{
				case RewardType.CRYSTAL :
					attendanceList[i].icon.spriteName = "icon_crystal";
					attendanceList[i].icon.MakePixelPerfect();
					break;
				case RewardType.GOLD :
					attendanceList[i].icon.spriteName = "icon_gold_l";
					attendanceList[i].icon.MakePixelPerfect();
					break;
				case RewardType.FRIENDPOINT :
					attendanceList[i].icon.spriteName = "icon_f-point";
					attendanceList[i].icon.MakePixelPerfect();
					break;
				case RewardType.AP : 
					attendanceList[i].icon.spriteName = "icon_ap";
					attendanceList[i].icon.MakePixelPerfect();
					break;
				// Any other reward type is a character id: the sprite is hidden and a unit slot at
				// 0.6 scale takes its place. The prefab is loaded again for each such slot.
				default :
					attendanceList[i].icon.enabled = false;
					ExCharacterData exchar = Singleton<DataManager>.Instance.GetExportCharacter(attendanceEventData.reward[i].days_reward_type);
					UIUnitSlot unit = NGUITools.AddChild(attendanceList[i].icon.gameObject,
	                                                     ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot")).GetComponent<UIUnitSlot>();
					unit.infoType = UIUnitSlot.InfoType.None;
					unit.SetUserCharacter(new UserCharacter(exchar), true);
					unit.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
					break;
				}
			}		
		}
	}		

	IEnumerator SetStempIcon()
	{		
		// complete_count counts the days attended including today; when it is below 1, no slot is
		// stamped.
		if(attendanceEventData == null || attendanceEventData.complete_count < 1) {
			yield break;
		}

		// Index of today's slot. For example, complete_count 4 checks slots 0 to 2 at once,
		// handles slot 3 below and marks slot 4 as tomorrow.
		int getRewardCount = attendanceEventData.complete_count - 1;
		
		for(int i = 0 ; i < getRewardCount; i ++)
		{
			attendanceList[i].attendance_check.SetActive(true);
		}

		// Skipped when today is the last slot, since there is no tomorrow slot to mark.
		if(getRewardCount+1 < attendanceList.Count)
		attendanceList[getRewardCount+1].tomorrow.SetActive(true);

		// 스템프 연출
		if(IS_STEMP_ANI)
		{
			// Adds the shine effect beside today's check and highlights its background before the
			// stamp appears.
			var eff = NGUITools.AddChild(attendanceList[getRewardCount].attendance_check.transform.parent.gameObject,ResourceHelper.LoadPrefab("UI/ef_login_check_shine"));
						
			attendanceList[getRewardCount].bg_light.enabled = true;
			attendanceList[getRewardCount].bg_light.GetComponent<UISprite>().color = new Color(0.509804f,0.7215686f,0.9254902f);
			attendanceList[getRewardCount].bg_light.transform.localScale = new Vector3(1.4f,1.4f);
			
			// Waits until 0.2 seconds before the effect's particle starts, so the stamp lands with
			// it.
			yield return new WaitForSeconds(eff.transform.FindChild("Particle_Ting01").GetComponent<ParticleSystem>().startDelay-0.2f);
			
			attendanceList[getRewardCount].attendance_check.SetActive(true);
			attendanceList[getRewardCount].attendance_check.transform.FindChild("black").gameObject.SetActive(false);
			// The stamp starts at triple size with its black overlay hidden, then shrinks to
			// normal over 0.2 seconds on an ease-in-out-back curve.
			attendanceList[getRewardCount].attendance_check.transform.localScale = new Vector3(3f,3f,3f);
			
			HOTween.To(attendanceList[getRewardCount].attendance_check.transform
							  ,0.2f
							  ,new TweenParms().Prop("localScale", Vector3.one)
							  .Ease(EaseType.EaseInOutBack));
		}
		else 
		{
			// Already seen today: today's check is shown without the effect.
			attendanceList[getRewardCount].attendance_check.SetActive(true);
		}
	}
}
