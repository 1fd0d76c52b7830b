using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 가챠 팝업.
/// </summary>
public class UIPopupGacha : UIPopupBase
{
	/// <summary>
	/// Declared as the chance in percent, but SelectProductionUnit compares against a literal 30,
	/// so changing this alone has no effect.
	/// </summary>
	public const int ReversalRate = 30; // 색 반전비.
	
	private bool	primium;

	private Animator gachaAni;
	private Transform trans;
	private Transform lighting_door_01;
	private Transform lighting_door_02;
	private Transform tunnel_scene_01;
	private Transform tunnel_scene_02;
	
	private List<UserCharacter> gachaList;
	/// <summary>
	/// This is the same object held in gachaList, so the grade steps below change the drawn
	/// character itself until ResultUnitColor runs.
	/// </summary>
	private UserCharacter	productionUnit; // 제일 높은 등급 유닛 색만 변화.
	private UIEventListener UserInteraction;

	private string targetGrade;
	private float deltaY;
	
	/// <summary>
	/// 프리미엄 가챠 인가
	/// </summary>
	public bool Primium
	{
		get { return primium; }
		set { primium = value; }
	}

	protected override void OnAwake ()
	{
		trans = transform;
		gachaAni = trans.GetComponent<Animator>();
		lighting_door_01 = trans.FindChild("gate/lighting_door_01");
		lighting_door_02 = trans.FindChild("gate/lighting_door_02");
		tunnel_scene_01 = trans.FindChild("tunnel_scene/tunnel_scene_01");
		tunnel_scene_02 = trans.FindChild("tunnel_scene/tunnel_scene_02");	

		UserInteraction = UIEventListener.Get(trans.FindChild("UserInteraction").gameObject);
		UserInteraction.onPress = OnTouchPress;
		UserInteraction.onDrag = OnTouchDrag;
		UserInteraction.onDragEnd = OnTouchDragEnd;
		
		Singleton<FGSoundManager>.Instance.StopAll();
		Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_GACHA, true, 0.7f, 0f);		
	}

	/// <summary>
	/// Runs after the drag handlers each frame; if no drag event arrived since the last one, Speed
	/// still equals the value saved in deltaY and the gate is stopped.
	/// </summary>
	private void LateUpdate()
	{
		// 정지 시키지 못한 프레임에서, 속도 0으로 초기화 하여 정지.
		if (deltaY == gachaAni.GetFloat("Speed") && gachaAni.GetBool("Press"))
		{
			gachaAni.SetFloat("Speed" , 0f);
		}
	}

	protected override void OnStart ()
	{
		gachaAni.SetBool("Primium",Primium);
		SelectProductionUnit();
	}

	protected override void OnDestoryPopup ()
	{
		Singleton<FGSoundManager>.Instance.StopAll();
		Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 0.7f, 0f);
	}

	/// <summary>
	/// 유닛 등급에 따른 라이팅 설정.
	/// </summary>
	public void SetTunnelColor()
	{
		// Lower-cased enum names form the child object names, so renaming a CharacterGrade value
		// breaks these lookups.
		string grade = productionUnit.grade.ToString().ToLower() ;

		// SSR 에셋 없음.
		if (productionUnit.grade == CharacterGrade.SSR )
		{
			grade = CharacterGrade.SR.ToString().ToLower();
		}

		// 옵젝트 골라서 활성시키고, 모두 비활성시키는건 애니에서 한다.
		tunnel_scene_01.FindChild(string.Format("tunnel_scene_01_bg/tunnel_scene_01_{0}",grade)).gameObject.SetActive(true);
		tunnel_scene_02.FindChild(string.Format("tunnel_scene_02_bg/tunnel_scene_02_{0}",grade)).gameObject.SetActive(true);
	}

	/// <summary>
	/// 유닛 등급에 따른 라이팅 설정.
	/// </summary>
	public void ReversalUnitColor()
	{
		string grade = "_" + productionUnit.grade.ToString().ToLower();
		// Builds names like "<door name>_r"; Replace swaps "01" for "02" to reach the second door,
		// which assumes "01" appears nowhere else in the name.
		targetGrade = lighting_door_01.name + grade; 

		// 현재 등급의 이팩트 비활성.
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(false);
		targetGrade = targetGrade.Replace("01","02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(false);
		
		// 반전적용 이팩트로 넘어간다.
		productionUnit.grade = productionUnit.grade + 1;

		// 반전효과를 적용.
		grade = "_" + productionUnit.grade.ToString().ToLower();
		targetGrade = lighting_door_01.name + grade; 
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(true);
		targetGrade = targetGrade.Replace("01","02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(true);
	}

	/// <summary>
	/// 유닛 등급에 따른 라이팅 설정.
	/// </summary>
	public void ResultUnitColor()
	{
		// 있을 수 도 있고 없을 수 도 있자나. 버튼 두번 누르면 그럴수 도 있다.
		if (targetGrade != null)
		{
			lighting_door_02.FindChild(targetGrade).gameObject.SetActive(false);
			targetGrade = targetGrade.Replace("02","01");
			lighting_door_01.FindChild(targetGrade).gameObject.SetActive(false);
		}
		
		// 마지막 결과는 원본 등급으로 표시.
		targetGrade = lighting_door_01.name+"_"+productionUnit.grade.ToString().ToLower();
		lighting_door_01.FindChild(targetGrade).gameObject.SetActive(true);
		targetGrade = targetGrade.Replace("01","02");
		lighting_door_02.FindChild(targetGrade).gameObject.SetActive(true);
	}

	/// <summary>
	/// 10연 가챠이면 풀마크 효과.
	/// </summary>
	public void FullMarkCheck()
	{
		// Exactly 10 draws earns the full mark; any other count shows nothing.
		if (gachaList.Count == 10) // 뽑은 개수.
		{
			trans.FindChild("gate/full_marks/full_mark").gameObject.SetActive(true);
		}
	}
	
	private void OnClickButtonPress()
	{
		// 조작시 포즈애니시퀀스 포즈해제. 설정한 데이터 만큼 프레임 진행.
		gachaAni.SetBool("Press", true);
	}

	private void OnClickButtonRelease()
	{
		// 차단.
		trans.FindChild("gacha_button").GetComponent<Collider2D>().enabled = false;
		
		// 조작시 포즈애니시퀀스 포즈해제. 설정한 데이터 만큼 프레임 진행.
		gachaAni.SetBool("Press", false);
	}

	public void GachaIllustPopup()
	{
		StartCoroutine(PopupChange());
	}

	private IEnumerator PopupChange()
	{
		yield return StartCoroutine(PopupGachaResult(gachaList));
		OnPopupCancel();
	}

	public void SetGachaList(List<UserCharacter> list)
	{
		gachaList = list;
	}

	/// <summary>
	/// 제일 높은 유닛을 선별해서 색상 반전에 사용한다.
	/// </summary>
	private void SelectProductionUnit()
	{
		// Throws on an empty list, so SetGachaList must be called with at least one character
		// before OnStart.
		CharacterGrade highGrade = gachaList[0].grade;
		productionUnit = gachaList[0];
		
		if (gachaList.Count > 1)
		{
			for (int ii=1; ii<gachaList.Count; ii++)
			{
				// Strict comparison keeps the first character on ties.
				if (highGrade < gachaList[ii].grade )
				{
					highGrade = gachaList[ii].grade;
					productionUnit = gachaList[ii];
				}
			}
		}
		
		if (highGrade == CharacterGrade.N)
		{
			gachaAni.SetBool("Reversal",false);
		}
		else 
		{
			// Random.Range with ints excludes the upper bound, giving 1..100, so this is true for
			// 30 of 100 values.
			if ( 30 >= Random.Range(1,101) ) // 30프로 확률로 색 반전.
			{
				// 프리미엄이고 제일높은 등급이 R 이면 색 반전더 시도해도 실패.
				if (Primium && productionUnit.grade == CharacterGrade.R)
				{
					gachaAni.SetBool("Reversal",false);
				}
				else
				{
					gachaAni.SetBool("Reversal",true);
					// Shows one grade lower first; an N top grade never gets here, so the step
					// down cannot go below N.
					productionUnit.grade = productionUnit.grade-1;
				}
			}
			else
			{
				gachaAni.SetBool("Reversal",false);
			}
		}
	}

	private void OnTouchPress(GameObject go, bool pressed)
	{
		if(pressed)
		{
			gachaAni.SetBool("Press", true);
			gachaAni.SetFloat("Speed" , 0f);

			// 차단.
			UserInteraction.GetComponent<Collider2D>().enabled = false;
		}
		else
		{
			// 애니시퀀스 시간이 지나가 있으면 처음 시작 시점으로 플레이.
			if (gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.2f )
			{
				gachaAni.SetFloat("Speed" , -10f);
				StartCoroutine(DragAniReverse());
			}
			else
			{
				gachaAni.SetBool("Press", false);
				deltaY = 0f;
				gachaAni.SetFloat("Speed" , 1f);

				// 처음 시점으로 돌아감.
				if (gachaAni.GetBool("Primium"))
				{
					gachaAni.Play("ui_gacha_premium_idle");
				}
				else
				{
					gachaAni.Play("ui_gacha_friend_idle");
				}
			}
		}
	}
	
	private void OnTouchDrag(GameObject go, Vector2 delta)
	{
		if ( 0 > delta.y ) // 아래로 마우스 델타가 있어야함.
		{
			deltaY = Mathf.Abs(delta.y);
			
			// 아래방향 델타 양만큼 속도 적용.
			float normalizedTime = gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime;
			
			if (normalizedTime < 1f)
			{
				// 진행될수록 속도 배율을 0.5에서 0.1까지 줄인다.
				gachaAni.SetFloat("Speed" , deltaY*Mathf.Clamp(0.5f-normalizedTime,0.1f,1f)  );
			}
			else // 완전히 재생되면 속도 0.
			{
				gachaAni.SetFloat("Speed" , 0f);
			}
		}
		else
		{
			gachaAni.SetFloat("Speed" , 0f);
		}
		
		// Saved so LateUpdate can tell a frame with no new drag and force the speed to 0.
		deltaY = gachaAni.GetFloat("Speed"); // 강제로 멈출때 사용하기 위해 현재 플레이 속도 저장.
	}

	private void OnTouchDragEnd(GameObject go)
	{        
		// key : Multi-Touch 시 터치모드가 OFF된 경우 Release가 발생하지 않음
		// dragend를 활용할것.
		
		// 터치를 완료했을때 등급나타날 시간만큼 도달했다면.
		if ( gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.2f )
		{
			// 애니시퀀스 첫 시점 기준으로 역재생형태로 플레이.
			gachaAni.SetFloat("Speed" , -10f);
			StartCoroutine(DragAniReverse());
		}
		else
		{
			// 처음 시점으로 돌아감.
			gachaAni.SetBool("Press", false);
			deltaY = 0f;
			gachaAni.SetFloat("Speed" , 1f);
			
			// 처음 시점으로 돌아감.
			if (gachaAni.GetBool("Primium"))
			{
				gachaAni.Play("ui_gacha_premium_idle");
			}
			else
			{
				gachaAni.Play("ui_gacha_friend_idle");
			}
		}
	}
	
	/// <summary>
	/// Polls every 0.1s while the clip plays backward at speed -10, until normalized time reaches
	/// 0.
	/// </summary>
	private IEnumerator DragAniReverse()
	{
		// 딜레이 이후.
		yield return new WaitForSeconds(0.1f);
		
		if (gachaAni.GetCurrentAnimatorStateInfo(0).normalizedTime > 0f )
		{
			StartCoroutine(DragAniReverse());				
		}
		else
		{
			// 끝까지 도달하제 일단 속도 1로 원상 복귀.
			gachaAni.SetFloat("Speed" , 1f);
			gachaAni.SetBool("Press", false);
		}
	}

	/// <summary>
	/// 가챠 결과 팝업 생성.
	/// </summary>
	private IEnumerator PopupGachaResult(List<UserCharacter> list)
	{
		// The cast throws if the prefab's popup is not a UIPopupGachaIllust.
		UIPopupGachaIllust popup = (UIPopupGachaIllust)UIPopupBase.Push("ui_popup_gacha_illust");
		popup.BGAlpha = 1f;
		popup.popupTween = UIPopupTween.None;
		popup.SetGachaList(list);
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
		};
		yield return null;
	}

}
