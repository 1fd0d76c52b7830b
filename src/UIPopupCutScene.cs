/*
 * Plays a scripted cutscene over a background image: two character portraits that cross-fade from
 * side to side, a speaker name, typed-out dialogue with voice, optional background fades, a skip
 * button and a log of shown pages. PushPopup opens the popup, and SetCutSceneData loads the title
 * and its ordered word list. OnStart slides the dialog in and only then wires the click handlers.
 * Every background click, and every tween or typing completion, calls CutSceneNextStep, a state
 * machine over cutSceneState that takes each line through SceneEffect, ImageAni and TextAni and
 * then back to LoadData for the next line. When no line is left, or skip is pressed,
 * OnFinishedCutScene unhooks input, fades the portraits unless IMG_REMAIN is set, stops all sound
 * and closes with OnPopupOk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIPopupCutScene : UIPopupBase
{
	/// <summary>
	/// Steps of CutSceneNextStep; None and LoadData are handled the same way and both load the next
	/// line.
	/// </summary>
	public enum CutSceneState
	{
		None,
		LoadData,
		ImageAni,
		TextAni,
		SceneEffect,
	}
	
	/// <summary>
	/// Side whose portrait is faded in: ImageAni alternates Left and Right, and None fades both
	/// portraits out.
	/// </summary>
	public enum SlideFocus
	{
		None,
		Left,
		Right
	}

	private UITexture ui_bg;
	private UITexture ui_image_left;
	private UITexture ui_image_right;
	private Vector3 image_scale_org;
	private Vector3 image_scale_tween;
	
	private UIPanel ui_dialog;
	private UILabel ui_name;
	private UILabel ui_text;
	
	private UISprite btn_log;
	private UISprite btn_next;
	private UISprite btn_skip;
	
	private UISprite ui_black;

	/// <summary>
	/// Index into cutSceneWordList of the line on screen; it is -1 before the first line and after
	/// the last, so the next GetNextWordData starts at 0.
	/// </summary>
	[SerializeField]
	private int word_list_index = -1;
	/// <summary>
	/// Every text page shown, in order, as a speaker and text pair; this same list instance is
	/// handed to the log popup, and IntroTitle clears it.
	/// </summary>
	private List<CutSceneLogData> logDataList = new List<CutSceneLogData>();
	
	DataManager dataManager;
	
	ExportCutSceneTitle cutSceneTitle;
	List<ExportCutSceneWord> cutSceneWordList;
	ExportCutSceneWord currentWordData;
	
	/// <summary>
	/// res_image of the last portrait faded in; a following line with the same image leaves the
	/// portraits as they are.
	/// </summary>
	string prev_image = null;
	
	/// <summary>
	/// Step that the next CutSceneNextStep call will run.
	/// </summary>
	[SerializeField]
	CutSceneState cutSceneState = CutSceneState.None;
	
	/// <summary>
	/// Starts at None, so the first portrait of a cutscene goes to the left side.
	/// </summary>
	SlideFocus currentFocus = SlideFocus.None;
	
	/// <summary>
	/// Returns null without opening anything when titleData is null. SetCutSceneData reads
	/// dataManager and widgets assigned in OnAwake, so it needs OnAwake to have run on the pushed
	/// instance.
	/// </summary>
	public static UIPopupCutScene PushPopup(ExportCutSceneTitle titleData)
	{
		if (titleData == null)
			return null;
		
		string path = "ui_popup_cutscene";
		UIPopupCutScene popup = (UIPopupCutScene)UIPopupBase.Push(path);
		
		popup.SetCutSceneData(titleData);
		
		return popup;
	}

	protected override void OnAwake()
	{
		dataManager = Singleton<DataManager>.Instance;
		
		Transform cachedTransform = transform;
		
		ui_bg = cachedTransform.FindChild ("ui_bg/ui_bg").GetComponent<UITexture>();
		ui_image_left = cachedTransform.FindChild("ui_bg/ui_image_left").GetComponent<UITexture>();
		ui_image_right = cachedTransform.FindChild("ui_bg/ui_image_right").GetComponent<UITexture>();
		image_scale_org = ui_image_left.transform.localScale;
		image_scale_tween = image_scale_org * 0.95f;
		
		ui_dialog = cachedTransform.FindChild ("ui_dialog").GetComponent<UIPanel>();
		
		Transform ui_box = cachedTransform.FindChild ("ui_dialog/ui_box");
		ui_name = ui_box.FindChild ("ui_name").GetComponent<UILabel>();
		ui_text = ui_box.FindChild ("ui_text").GetComponent<UILabel>();
		
		btn_log = ui_box.FindChild ("btn_log").GetComponent<UISprite>();
		btn_next = ui_box.FindChild ("btn_next").GetComponent<UISprite>();
		btn_skip = cachedTransform.FindChild ("ui_dialog/btn_skip").GetComponent<UISprite>();
		// The skip button stays hidden until the intro slide-in in IntroTitle completes.
		btn_skip.gameObject.SetActive(false);
	}
	
	protected override void OnStart()
	{
		// Playback starts from OnStart, so data set by PushPopup right after Push is already in
		// place when the first line loads.
		IntroTitle();
	}

	public override bool OnKeyBack()
	{
		return false;
	}

	/// <summary>
	/// When true, OnFinishedCutScene leaves the portraits as they are instead of fading them out,
	/// and closes at once.
	/// </summary>
	bool _img_remain = false;
	public bool IMG_REMAIN
	{
		get{return _img_remain;}
		set{_img_remain = value;}	
	}

	/// <summary>
	/// Stores the title and looks up its word list by cutscene_id; the list is null when the title
	/// is null. It then applies the background. Playback itself starts later from IntroTitle.
	/// </summary>
	public void SetCutSceneData(ExportCutSceneTitle cutSceneData)
	{
		cutSceneTitle = cutSceneData;
		
		cutSceneWordList = null;
		if (cutSceneTitle != null)
		{
			cutSceneWordList = dataManager.GetCutSceneWordListById(cutSceneTitle.cutscene_id);
		}
		
		ApplyData ();
	}
	
	/// <summary>
	/// Looks the title up by stage and scene type; if that lookup yields null, the popup has no
	/// background and no lines.
	/// </summary>
	public void SetCutSceneData(int stage_id, ExportCutSceneTitle.SceneType sceneType)
	{
		SetCutSceneData(dataManager.GetCutSceneTitleData(stage_id, sceneType));
	}
	
	/// <summary>
	/// Clears the name and text labels and loads res_bg as the background, or removes the
	/// background when there is no title.
	/// </summary>
	void ApplyData()
	{
		ui_name.text = null;
		ui_text.text = null;
		
		if (cutSceneTitle == null)
		{
			ui_bg.mainTexture = null;
			return;
		}
		
		ui_bg.mainTexture = ResourceHelper.LoadStageImage(cutSceneTitle.res_bg);
	}

	/// <summary>
	/// Resets playback to before the first line, clears the log and restarts the title's BGM. It
	/// then tweens the dialog panel's clipOffset from (0, 800) to (0, 0) over 0.5 s after a 0.5 s
	/// delay. Click handlers are attached only when that tween completes, so input during the
	/// slide-in does nothing; the completion also calls CutSceneNextStep to show the first line.
	/// </summary>
	void IntroTitle()
	{
		cutSceneState = CutSceneState.None;
		word_list_index = -1;
		currentWordData = null;
		logDataList.Clear();
		
		if (cutSceneTitle != null)
		{
			FGSoundManager sound_mgr = Singleton<FGSoundManager>.Instance;
			sound_mgr.StopAll();
			sound_mgr.PlayBGM(cutSceneTitle.sound_bgm, true, 1, 0);
		}
		
		ui_dialog.clipOffset = new Vector2(0, 800);
		TweenParms tween_parms = new TweenParms();
		tween_parms.Prop("clipOffset", new Vector2(0, 0));
		tween_parms.Delay(0.5f);
		tween_parms.OnComplete(delegate()
		{
			ui_dialog.clipping = UIDrawCall.Clipping.None;
			btn_skip.gameObject.SetActive(true);
			
			FGEventListener.Get(ui_bg.gameObject).onClick = OnClickBackGround;
			FGEventListener.Get(btn_skip.gameObject).onClick = OnClickSkip;
			FGEventListener.Get(btn_log.gameObject).onClick = OnClickLog;
			
			CutSceneNextStep();
		});
		
		HOTween.To(ui_dialog, 0.5f, tween_parms);
	}
	
	/// <summary>
	/// 컷신 클랙 이벤트(진행/스킵)
	/// </summary>
	
	void OnClickBackGround()
	{
		CutSceneNextStep();
	}
	
	void OnClickSkip()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		OnFinishedCutScene();
	}

	void OnClickLog()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		UIPopupCutSceneLog popup = (UIPopupCutSceneLog)UIPopupBase.Push("ui_popup_cutscenelog");
		popup.SetLogDataList(logDataList);
		
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};
	}
	
	/// <summary>
	/// 컷신 상태 제어.
	/// </summary>

	bool GetNextWordData()
	{
		// Example: with three lines the index goes -1, 0, 1, 2; the fourth call reaches 3, fails
		// and resets to -1 with no current line. page_text_index is reset so a new line starts at
		// its first page and plays its voice.
		word_list_index++;
		
		if (cutSceneWordList != null &&
		    cutSceneWordList.Count > word_list_index)
		{
			page_text_index = 0;
			currentWordData = cutSceneWordList[word_list_index];
			
			return true;
		}
		
		word_list_index = -1;
		currentWordData = null;
		
		return false;
	}

	/// <summary>
	/// Advances the cutscene by one step from cutSceneState, often chaining straight into the next
	/// state by calling itself. A line with a background effect goes LoadData, SceneEffect,
	/// ImageAni, TextAni; a line without one skips SceneEffect. While a tween or typing is in
	/// progress, a call finishes it instead of moving on, and the completion callbacks are what
	/// change the state.
	/// </summary>
	void CutSceneNextStep()
	{
		switch (cutSceneState)
		{
		case CutSceneState.None:
		case CutSceneState.LoadData:
			{
#region 다음 대화 데이터를 로드합니다.
				bool is_next = GetNextWordData();
				if (is_next == false)
				{
					OnFinishedCutScene();
					return;
				}
				
				if (currentWordData.ftype != ExportCutSceneWord.EffectType.None)
				{
					cutSceneState = CutSceneState.SceneEffect;
					CutSceneNextStep();
					return;
				}
#endregion
				cutSceneState = CutSceneState.ImageAni;
				CutSceneNextStep();
			}
			break;
			
		case CutSceneState.ImageAni:
			{
				// SetCharacterImageFocus sets both sequences and its callback clears both, so this
				// branch runs when no portrait fade is in progress.
				if (tweenImageLeft == null|| tweenImageRight == null)
				{
#region 동일 이미지는 생략합니다.
					if (string.Equals(currentWordData.res_image, prev_image))
					{ 
						cutSceneState = CutSceneState.TextAni;
						CutSceneNextStep();
						return;
					}
#endregion
#region 스포트라이트 처리
					// Each new image goes to the side opposite the previous one; coming from None,
					// the first goes Left.
					if (currentFocus == SlideFocus.Left)
					{
						currentFocus = SlideFocus.Right;
					}
					else
					{
						currentFocus = SlideFocus.Left;
					}
#endregion
					SetCharacterImageFocus(currentFocus, currentWordData.res_image,
					delegate
					{
						tweenImageLeft = null;
						tweenImageRight = null;
						
						cutSceneState = CutSceneState.TextAni;
						CutSceneNextStep();
					});
				
					prev_image = currentWordData.res_image;
				}
				else // 이미 트윈 진행상태인 경우
				{
					// Right is completed first because completing the left sequence runs the
					// OnComplete callback attached in SetCharacterImageFocus, which sets both
					// fields to null and moves on to TextAni.
					tweenImageRight.Complete();
					tweenImageLeft.Complete();
				}
			}
			break;

		case CutSceneState.TextAni:
			{
				// False means the line has no page left or no text at all, so the state falls back
				// to LoadData and the next line loads without another click.
				bool is_next = AniTextNextStep();
				if (is_next == false)
				{
					cutSceneState = CutSceneState.LoadData;
					CutSceneNextStep();
				}
			}
			break;

		case CutSceneState.SceneEffect:
			{
				// A click during the background fade calls Complete on it; otherwise SetEffectType
				// starts the fade, and its callback moves on to ImageAni.
				if (tweenEffectType != null)
				{
					tweenEffectType.Complete();
				}
				else
				{
					SetEffectType(currentWordData.ftype,
					delegate
					{
						tweenEffectType = null;
						
						cutSceneState = CutSceneState.ImageAni;
						CutSceneNextStep();
					});
				}
			}
			break;
		}
	}

	void OnFinishedCutScene()
	{
		// Handlers are removed first, so further taps cannot call CutSceneNextStep while the
		// closing fade runs.
		FGEventListener.Get(ui_bg.gameObject).onClick = null;
		FGEventListener.Get(btn_skip.gameObject).onClick = null;
		FGEventListener.Get(btn_log.gameObject).onClick = null;
		
		// None makes SetCharacterImageFocus fade both portraits out; the callback waits for that
		// 0.2 s fade before stopping sounds and closing.
		currentFocus = SlideFocus.None;
		
		if (IMG_REMAIN == false)
		{
			SetCharacterImageFocus(currentFocus, null,
			delegate
			{
				tweenImageLeft = null;
				tweenImageRight = null;
				
				Singleton<FGSoundManager>.Instance.StopAll();				

				base.OnPopupOk();
			});
		}
		else
		{
			tweenImageLeft = null;
			tweenImageRight = null;

			Singleton<FGSoundManager>.Instance.StopAll();				
			
			base.OnPopupOk();
		}
	}

	/// <summary>
	/// With is_play true, the next button's TweenAlpha restarts from its beginning. With false, the
	/// tween is disabled and alpha is held at 1 while text is typing.
	/// </summary>
	void AniNextButton(bool is_play)
	{
		TweenAlpha tween_alpha = btn_next.GetComponent<TweenAlpha>();
		
		if (is_play)
		{
			tween_alpha.ResetToBeginning();
			
			tween_alpha.Play(true);
		}
		else
		{
			tween_alpha.enabled = false;
			tween_alpha.value = 1;
		}
	}
	
	/// <summary>
	/// Handles one step of TextAni and returns false only when the line has no page left to show.
	/// With no typing running, it stops the next-button blink, plays the voice on the first page
	/// only, reads the next page and starts typing it. While typing runs, it stops the coroutine,
	/// shows the whole page and starts the blink. For each line, the first call starts typing, a
	/// tap during typing completes it, and the next tap returns false.
	/// </summary>
	bool AniTextNextStep()
	{
		if (currentWordData == null) return false;
		
		ui_name.text = currentWordData.name;
		
		if (textFlowCoroutine == null)
		{
			AniNextButton(false);
			
			// 보이스.
			if (page_text_index == 0)
			{
				if (string.IsNullOrEmpty(currentWordData.res_sound) == false)
				{
					Singleton<FGSoundManager>.Instance.PlayVoice(currentWordData.res_sound);
				}
			}
#region 다음 페이지 텍스트로 변경합니다
			bool is_next = ReadNextTextPage();
			if (is_next == false)
				return false;
#endregion
			textFlowCoroutine = StartCoroutine(TextFlowAnimation());
		}
		else // 텍스트 팝업 진행중이면서 텍스트 출력이 끝나지 않을경우, 텍스트 보여주기를 스킵 합니다.
		{
			StopCoroutine(textFlowCoroutine);
			textFlowCoroutine = null;
			
			ui_text.text = page_text;
			
			AniNextButton(true);
		}
		
		return true;
	}

	string page_text;
	int page_text_index;
	
	/// <summary>
	/// The whole words string is one page: the first call logs it and moves page_text_index to its
	/// length, so the next call fails. Example: 40 characters move page_text_index from 0 to 40;
	/// then 40 &gt; 40 is false and page_text becomes null. Empty or null words return false at
	/// once, so such a line shows its image and advances without waiting for a tap.
	/// </summary>
	bool ReadNextTextPage()
	{
		if (currentWordData == null) return false;
		
		if (string.IsNullOrEmpty(currentWordData.words)) return false;
		
		if (currentWordData.words.Length > page_text_index)
		{
			string ex_word = currentWordData.words;
			
			page_text = ex_word;
			page_text_index += ex_word.Length;
			
			// 로그에 입력
			{
				CutSceneLogData logData = new CutSceneLogData(currentWordData.name, ex_word);
				logDataList.Add(logData);
			}
			return true;
		}
		
		page_text = null;
		return false;
	}
	
	/// <summary>
	/// The running typing coroutine, or null; AniTextNextStep uses null to tell that the page is
	/// fully shown.
	/// </summary>
	Coroutine textFlowCoroutine;
	
	/// <summary>
	/// Reveals page_text at 50 characters per second of unscaled time, so Time.timeScale does not
	/// slow it. Example: after 0.1 s deltaTime is 5 and the label shows the first 5 characters.
	/// When NGUIText.ParseSymbol finds markup at the cut point, it moves the index past it and
	/// deltaTime jumps there, so a tag is never shown half written.
	/// </summary>
	IEnumerator TextFlowAnimation()
	{
		if (string.IsNullOrEmpty(page_text) == false)
		{
			float deltaTime = 0.0f;
			while (true)
			{
				deltaTime += Time.unscaledDeltaTime * 50f;
				
				int index_pos = (int)deltaTime;
				if (index_pos >= page_text.Length) break;
				
				if (NGUIText.ParseSymbol(page_text, ref index_pos))
				{
					deltaTime = index_pos;
				}
				
				ui_text.text = page_text.Substring(0, index_pos);
				
				yield return null;
			}
		}
		
		// Ends in the same state a tap produces in AniTextNextStep: full page shown,
		// textFlowCoroutine cleared and the next button blinking.
		ui_text.text = page_text;
		
		textFlowCoroutine = null;
		
		AniNextButton(true);
		
		yield return null;
	}
	
	/// <summary>
	/// Fades the focused side's portrait in from alpha 0 to 1 with the texture for res_name, or
	/// with no texture when res_name is empty. It fades the other side to 0, each side over 0.2 s;
	/// SlideFocus.None fades both out. A side that fades out keeps its texture.
	/// </summary>
	void SetCharacterImageFocus(SlideFocus centerfocus, string res_name, TweenDelegate.TweenCallback onComplete)
	{
		if (centerfocus == SlideFocus.Left)
		{
#region 좌측 캐릭터 이미지 포커스

			Texture texture = null;
			if (string.IsNullOrEmpty(res_name) == false)
				texture = ResourceHelper.LoadCutsceneImage(res_name);
			
			ui_image_left.mainTexture = texture;
			
			UIWidgetAlpha widgetAlpha = ui_image_left.GetComponent<UIWidgetAlpha>();
			
			ui_image_left.alpha = 0;
			Transform cachedTransform = ui_image_left.transform;
			
			tweenImageLeft = new Sequence();
			tweenImageLeft.Insert (0, HOTween.To (ui_image_left, 0.2f,
                                           new TweenParms()
                                             .Prop ("alpha", 1f)
			                                 .Ease (EaseType.Linear)));

			tweenImageLeft.Play();
#endregion
#region 우측 캐릭터 이미지 포커스아웃

			cachedTransform = ui_image_right.transform;

			tweenImageRight = new Sequence();
			tweenImageRight.Insert (0, HOTween.To (ui_image_right, 0.2f,
                                              new TweenParms()
                                                .Prop ("alpha", 0f)
			                                    .Ease (EaseType.Linear)));
			tweenImageRight.Play();
#endregion
		}
		else if (centerfocus == SlideFocus.Right)
		{
#region 우측 캐릭터 이미지 포커스

			Texture texture = null;
			if (string.IsNullOrEmpty(res_name) == false)
				texture = ResourceHelper.LoadCutsceneImage(res_name);
			
			ui_image_right.mainTexture = texture;
			ui_image_right.alpha = 0;
			Transform cachedTransform = ui_image_right.transform;
			
			tweenImageRight = new Sequence();
			tweenImageRight.Insert(0, HOTween.To(ui_image_right, 0.2f,
			                                     new TweenParms()
			                                     .Prop("alpha", 1f)
			                                     .Ease(EaseType.Linear)));
			tweenImageRight.Play();
#endregion
#region 좌측 캐릭터 이미지 포커스 아웃

			cachedTransform = ui_image_left.transform;
			
			tweenImageLeft = new Sequence();
			tweenImageLeft.Insert(0, HOTween.To(ui_image_left, 0.2f,
			                                    new TweenParms()
			                                    .Prop("alpha", 0f)
			                                    .Ease(EaseType.Linear)));
			tweenImageLeft.Play();
#endregion
		}
		else
		{
#region 좌측 캐릭터 이미지 포커스 아웃

			Transform cachedTransform = ui_image_left.transform;

			tweenImageLeft = new Sequence();
			tweenImageLeft.Insert (0, HOTween.To (ui_image_left, 0.2f,
			                                      new TweenParms()
			                                      .Prop ("alpha", 0f)
			                                      .Ease (EaseType.Linear)));
			tweenImageLeft.Play();
#endregion
#region 우측 캐릭터 이미지 포커스 아웃

			cachedTransform = ui_image_right.transform;

			tweenImageRight = new Sequence();
			tweenImageRight.Insert (0, HOTween.To (ui_image_right, 0.2f,
			                                       new TweenParms()
			                                       .Prop ("alpha", 0f)
			                                       .Ease (EaseType.Linear)));
			tweenImageRight.Play();
#endregion
		}
		
		// onComplete is attached only to the left sequence; both sequences last 0.2 s, which is
		// also why CutSceneNextStep completes the right one before the left.
		tweenImageLeft.ApplyCallback(CallbackType.OnComplete, onComplete);
	}
	
	Sequence tweenImageLeft;
	Sequence tweenImageRight;
	
	Sequence tweenEffectType;

	/// <summary>
	/// BGFadeInBlack tints the background to black over 0.3 s, and BGFadeOutBlack tints it back to
	/// white, which shows the texture untinted. Any other type calls onComplete at once, so the
	/// caller's state change happens synchronously.
	/// </summary>
	void SetEffectType(ExportCutSceneWord.EffectType effectType, TweenDelegate.TweenCallback onComplete)
	{
		if (effectType == ExportCutSceneWord.EffectType.BGFadeInBlack)
		{
			tweenEffectType = new Sequence();
			tweenEffectType.Append(HOTween.To(ui_bg, 0.3f,
			                                  new TweenParms().Prop("color", Color.black)
			                                  .OnComplete(onComplete)));
			tweenEffectType.Play();
		}
		else if (effectType == ExportCutSceneWord.EffectType.BGFadeOutBlack)
		{
			tweenEffectType = new Sequence();
			tweenEffectType.Append(HOTween.To(ui_bg, 0.3f,
			                                  new TweenParms().Prop("color", Color.white)
			                                  .OnComplete(onComplete)));
			tweenEffectType.Play();
		}
		else
		{
			if (onComplete != null)
				onComplete();
		}
	}
}
