/*
 * Shows one novel character's thumbnail and puts it into one of four visual states. Assigning
 * NovelPerson calls ApplyData. ApplyData finds the child widgets through InitUI, loads the
 * picture, and then picks a state in priority order: no data, preparing, locked, then visible. The
 * ViewState setter turns the cover, shadow, thumbnail and icon group on or off for that state.
 * Clicks on the frame go out through onClick with this thumbnail as the argument.
 */
using UnityEngine;


public class UINovelThumbnail : MonoBehaviour
{
	/// <summary>
	/// InitUI treats a non-null ui_thumbnail as proof that all of these references are already
	/// wired, so it skips every lookup after that.
	/// </summary>
	[SerializeThis] UITexture	ui_thumbnail;
	[SerializeThis] GameObject  ui_frame;
	[SerializeThis] UISprite 	ui_cover;				// 싸이드 커버(프레임)
	[SerializeThis] UISprite 	ui_shadow;				// 썸네일 그림자
	[SerializeThis] UISprite 	ui_new;					// 신규 아이콘
	[SerializeThis] GameObject  ui_icon_group;
	[SerializeThis] UISprite 	ui_mark;				// 컨텐츠 타입 마크
	[SerializeThis] UILabel  	ui_desc;				// 컨텐츠 타입 표시 문구 설명
	

	public System.Action<UINovelThumbnail> onClick;

	ExportNovelPerson novelPersonData = null;
	/// <summary>
	/// The setter redraws at once, even when the same object is assigned again. Assigning null
	/// shows the empty None state.
	/// </summary>
	public ExportNovelPerson NovelPerson {
		get { return novelPersonData;}
		set {
			novelPersonData = value;
			ApplyData ();
		}
	}
	
	// 신규를 뜻하는 아이콘
	bool IsNewIcon {
		set { ui_new.gameObject.SetActive(value); }
	}

	public enum StateView {
		None,       	// 실제 데이터가 없는 기본 상태
        Preparing,      // 준비중
		Lock,        	// 봉인
		Show,        	// 확인가능.
	}
	/// <summary>
	/// Write-only. None and Show hide the icon group, so they leave its mark sprite and text as
	/// they were.
	/// </summary>
	StateView ViewState {
		set {
			switch (value) {
				case StateView.None:
					ui_icon_group.SetActive(false);
					ui_cover  .gameObject.SetActive(true);
					ui_shadow .gameObject.SetActive(false);
					ui_thumbnail.gameObject.SetActive(false);
					break;
				
				case StateView.Preparing:
					ui_icon_group.SetActive(true);
					ui_cover  .gameObject.SetActive(true);
					ui_shadow .gameObject.SetActive(true);
					ui_thumbnail.gameObject.SetActive(false);
					ui_mark.spriteName = "icon_quest_chapter_default_i";
					ui_mark.MakePixelPerfect();
					ui_desc.text = Singleton<DataManager>.Instance.GetGameText ("text_preparing");
					break;

				case StateView.Lock:
					ui_icon_group.SetActive(true);
					ui_cover  .gameObject.SetActive(true);
					ui_shadow .gameObject.SetActive(true);
					ui_thumbnail.gameObject.SetActive(true);
					ui_mark.spriteName = "mininovel_lock";
					ui_mark.MakePixelPerfect();
					ui_desc.text = Singleton<DataManager>.Instance.GetGameText ("text_lock");
					break;

				case StateView.Show:
					ui_icon_group.SetActive(false);
					ui_cover  .gameObject.SetActive(false);
					ui_shadow .gameObject.SetActive(true);
					ui_thumbnail.gameObject.SetActive(true);
					break;
			}
		}
	}

	
	void Awake()
	{		
		InitUI();
	}

	void InitUI()
	{
		// Awake and ApplyData both call this method. The early return makes sure the lookups,
		// including the click wiring below, run only once.
		if (ui_thumbnail != null) return;
		
		Transform t = transform;

		ui_thumbnail 	= t.FindChild ("ui_thumbnail"	)	.GetComponent<UITexture>();
		Transform frame = t.FindChild ("ui_frame");
		ui_frame		= frame				.gameObject;
        // Clicks come from the frame object, not the texture. The listener is attached only in
        // this lookup path.
        FGEventListener.Get(ui_frame).onClick = OnClickThumbnail;
		ui_cover  		= frame.FindChild ("ui_cover"	)	.GetComponent<UISprite>();
		ui_shadow 		= frame.FindChild ("ui_shadow"	)	.GetComponent<UISprite>();
		ui_new    		= t    .FindChild ("ui_new"  	)	.GetComponent<UISprite>();
		ui_icon_group   = t    .FindChild ("ui_icon_group").gameObject;
		ui_mark 		= t.FindChild ("ui_icon_group/ui_mark")	.GetComponent<UISprite>();
		ui_desc 		= t.FindChild ("ui_icon_group/ui_desc")	.GetComponent<UILabel> ();
	}

	public void ApplyData()
	{
		// Called here as well, so ApplyData still works if it runs before Awake.
		InitUI();
		
		if (novelPersonData == null)
		{
			ui_thumbnail.mainTexture = null;
			IsNewIcon = false; ViewState = StateView.None;
			return;
		}
		
		// The texture also loads for the Preparing and Lock states. Preparing then hides it, while
		// Lock keeps it visible under the cover.
		ui_thumbnail.mainTexture = ResourceHelper.LoadNovelImage(novelPersonData.res_thumb); // 인물 사진
		
		// The Preparing check comes before the unlock check. The new icon can show only when the
		// unit is unlocked and not in preparation.
		if (novelPersonData.novel_type == NovelType.Preparing) {
			IsNewIcon = false; ViewState = StateView.Preparing;
			return;
		}
		
		if (!novelPersonData.IsUnlock) {
			IsNewIcon = false; ViewState = StateView.Lock;
			return;
		}
		
		IsNewIcon = novelPersonData.IsNewNovel; ViewState = StateView.Show;
		
	}
	
	// 이미지가 클릭 되었을 경우 이벤트 전달.
	private void OnClickThumbnail()
	{
		if (onClick != null) {
			onClick (this);
		}
	}
	
	public void AddDragScrollView() {
		if (ui_frame.GetComponent<UIDragScrollView> () == null) {
			ui_frame.AddComponent<UIDragScrollView> ();
		}
	}
	
	// 이미지의 뎁스 값을 설정.
	public void SetWidgetDepth(int base_depth)
	{
		// Each widget keeps its last depth digit as its order inside the thumbnail, and base_depth
		// sets the tens band. For example, depth 23 with base 4 gives 3 + 40 = 43. A base of 0 or
		// less is raised to 1, which gives the 10–19 band.
		base_depth = base_depth < 1 ? 1 : base_depth;
		var widgets = GetComponentsInChildren<UIWidget>(); // 시각적 표현을 위한 위젯들.
		var length = widgets.Length; 
		for (int i = 0; i < length; i++) {
			widgets[i].depth = widgets[i].depth % 10 +(base_depth * 10);
		}
	}

	public Vector2 GetThumbnailSize()
	{
		// Returns the texture widget's width and height as set on the widget, whatever texture is
		// loaded.
		return new Vector2(ui_thumbnail.width, ui_thumbnail.height);
	}
}
