/*
 * Shows the pulled units one at a time as a full-screen illustration, then replaces itself with a
 * scrolling list of unit slots. SetGachaList stores the list and shows the first unit, and OnClick
 * steps gachaCount through the list until it runs past the end and falls through to BtnSkipClick,
 * which the skip button also calls directly. BtnSkipClick builds and pushes the list popup, whose
 * close handler may chain into a new-novel popup, and then confirms this popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupGachaIllust : UIPopupBase
{
	private UILabel ui_unit_name;
	private UILabel ui_unit_desc;
	private UISprite ui_unit_grade;
	private UIWidgetAlpha	White_dot;	
	private UITexture ui_illust;
	private UIPopupBase gachalistPopup;

	private Transform ui_bg;	
	private List<UserCharacter> gachaList;
	/// <summary>
	/// Index of the next unit OnClick will show, counting up from 0 to gachaList.Count.
	/// </summary>
	private int	gachaCount;

	protected override void OnAwake()
	{
		Transform t = transform;
		ui_unit_name = t.FindChild("ui_box/ui_name").GetComponent<UILabel>();
		ui_unit_desc = t.FindChild("ui_box/ui_desc").GetComponent<UILabel>();
		ui_unit_grade = t.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
		White_dot = t.FindChild("white_dot").GetComponent<UIWidgetAlpha>();
		// Starts fully white so WhiteOut can fade it from 1 down to 0.
		White_dot.alpha = 1f;
		
		ui_illust = t.FindChild("ui_illust").GetComponent<UITexture>();

		ui_bg = t.FindChild("ui_bg");
		
		FGEventListener e = FGEventListener.Get(t.FindChild("btn_skip").gameObject);
		e.onClick = BtnSkipClick;
	}

	protected override void OnStart()
	{
		Sequence s = new Sequence();
		// The result sound waits 0.2 seconds while the white fade already runs in parallel.
		s.AppendInterval(0.2f);
		s.AppendCallback(()=>{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_GACHAR_RESULT, 1f);
		});
		s.Play();
		
		StartCoroutine(WhiteOut());
	}
	
	/// <summary>
	/// Restarts itself every 0.01 seconds and lowers alpha by 0.02 each time, so from 1 it takes 50
	/// steps until alpha is no longer positive; each wait spans at least one frame, so the fade
	/// lasts at least 50 frames.
	/// </summary>
	IEnumerator WhiteOut()
	{
		yield return new WaitForSeconds(0.01f);
		
		White_dot.alpha -= 0.02f;
		
		if (White_dot.alpha > 0)
			StartCoroutine(WhiteOut());
	}

	public void SetGachaList(List<UserCharacter> list)
	{
		gachaList = list;
		if(null != gachaList) {
			if (gachaList.Count > 0)
			{
				SetUnitData(gachaList[0]);
				ui_illust.transform.localScale = Vector3.zero;
			}

			// Shows unit 0 with its pop-in tween and moves gachaCount to 1; an empty list goes
			// straight to the slot list through BtnSkipClick.
			OnClick();
		}
	}


	/// <summary>
	/// 유닛 정보를 표시한다.
	/// </summary>
	private void SetUnitData(UserCharacter unit)
	{
		if(unit != null) {			
			ui_unit_name.text = unit.name;
			ui_unit_desc.text = unit.Origin.info; // 상품에 대한 설명이 아니라 유닛에 대한 설명이다.
			ui_unit_grade.spriteName = SpriteNameHelper.GetGradeNameBig(unit.grade);
			ui_unit_grade.MakePixelPerfect();
			ui_unit_grade.transform.localScale = new Vector3(0.6f, 0.6f);

			for(int ii=0; ii<ui_bg.childCount; ii++)
			{
				ui_bg.GetChild(ii).gameObject.SetActive(false);
			}
			// Needs a child under ui_bg named by the lowercased grade, and only that background
			// stays active after the loop hides the rest.
			ui_bg.FindChild(unit.grade.ToString().ToLower()).gameObject.SetActive(true);

			Texture texture = ResourceHelper.LoadCharacterImage(unit.resImage);
			if(texture != null) {
				ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(unit.resImage);
			} else {
				ui_illust.mainTexture = null;
			}
		}
	}
	
	private IEnumerator StartAnimation(float delay, float Interval)
	{
		if(delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		for(int i = 0; i < gachaList.Count; i++) {
			SetUnitData(gachaList[i]);
			
			Transform trans = ui_illust.transform;
			trans.localScale = Vector3.zero;
			
			yield return null;
			
			TweenParms param = new TweenParms();
			param.Prop("localScale", Vector3.one);
			param.Ease(EaseType.EaseOutCubic);
			HOTween.To(trans, 0.2f, param);
			yield return new WaitForSeconds(Interval);
		}
	}

	private void OnClick()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// Each call shows the next unit and grows its illustration from zero to full size over 0.2
		// seconds; with 3 units, calls one to three show units 0 to 2 and the fourth opens the
		// list.
		if (gachaCount< gachaList.Count)
		{
			SetUnitData(gachaList[gachaCount]);
			Transform trans = ui_illust.transform;
			trans.localScale = Vector3.zero;
			
			TweenParms param = new TweenParms();
			param.Prop("localScale", Vector3.one);
			param.Ease(EaseType.EaseOutCubic);
			HOTween.To(trans, 0.2f, param);
			gachaCount++;
		}
		else
		{
			BtnSkipClick();
		}
	}
	
	private void BtnSkipClick()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		MainGNBScene.IsBackKeyCheck = true;

		// The list popup is instantiated here so its slots can be filled before it is pushed.
		GameObject prefab = GameObject.Instantiate(ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_gachalist")) as GameObject;	
		gachalistPopup = prefab.GetComponent<UIPopupBase>();
		gachalistPopup.popupTween = UIPopupTween.None;
		Transform content = gachalistPopup.transform.FindChild("ui_scroll/contents");

		// 배경 터치 시 종료되게.
		UIEventTrigger trigger = content.GetComponent<UIEventTrigger>();
		if(trigger == null)
			trigger = content.gameObject.AddComponent<UIEventTrigger>();
		// Tapping the empty area of the list closes it through the base class cancel path.
		trigger.onClick.Add(new EventDelegate(gachalistPopup.OnPopupCancel)); // UIPopopBase의 조건부 종료 메소드.

		for(int ii = 0; ii < gachaList.Count; ii++) {
			prefab = GameObject.Instantiate(ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot")) as GameObject;
			UIUnitSlot unitSlot = prefab.GetComponent<UIUnitSlot>();
			unitSlot.transform.parent = content;
			unitSlot.onClick = OnPopupClick;
			unitSlot.onLongClick = OnPopupUnitDetail;
			unitSlot.showNewIcon = gachaList[ii].IsNewUserCharacter(); // 팝업 내에서 new를 갱신할 수 도 있기 때문에 여기서 하자.
			unitSlot.SetUserCharacter(gachaList[ii], true);
		}

		// Lays out the grid only after every slot has been parented to content.
		content.GetComponent<UIGrid>().Reposition();

		// The close handler is set on the instance that Push returns.
		gachalistPopup = UIPopupBase.Push(gachalistPopup.gameObject);
		gachalistPopup.onPopupMessage =  delegate(UIPopupBase popupBase) {
			// 신규 캐릭터가 뽑혔을 경우 노벨을 풀어준다.
			if(Singleton<DataManager>.Instance.CheckNewNovel)
			{
				// True 이면 신규가 뽑힌 것이니 ui_popup_new_novel에서 확인
				Singleton<DataManager>.Instance.CheckNewNovel = false;

				// 신규캐릭터 팝업 호출
				PopupNewNovel(popupBase);
			} 
			else
			{
				UIPopupBase.Pop(popupBase); 
			}
		};

		// Confirms this illustration popup once the list is on screen.
		OnPopupOk();
	}

	/// <summary>
	/// 신규 노벨 팝업으로 변경
	/// </summary>
	private void PopupNewNovel(UIPopupBase befoPopup)
	{
		// Pushed over the list popup; its close handler pops the list popup first and then itself,
		// so both close together.
		UIPopupNewNovel popup = UIPopupBase.Push("ui_popup_new_novel") as UIPopupNewNovel;
		popup.popupTween = UIPopupTween.None;
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(befoPopup);
			UIPopupBase.Pop(popupBase);
		};
	}
	
	private void OnPopupClick(UIUnitSlot _unitslot)
	{
		// 갯수가 적을 경우에는 터치 이벤트를 사용안했지만 나중에 늘어났을 경우에 차단용으로 사용해 놓았다.
		gachalistPopup.OnPopupCancel();
	}
	
	private void OnPopupUnitDetail(UIUnitSlot _unitslot)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// A long press opens a detail popup with only an Ok button; a slot without a character
		// only plays the touch sound.
		if(_unitslot.userCharacter == null) {
			return;
		}
		
		// Unit detail popup
		UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
		popup.SetButtonType(UIPopupButtonType.Ok);
		popup.BGAlpha = 1f;
		popup.userCharacter = _unitslot.userCharacter;
		
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase); 
		};
	}
}
