/*
 * Shows a notice page in a native web view placed over the popup's body background. OnStart fits
 * the web view margins to that background, loads the URL for notice_id, and closes when the page
 * sends "close" or "back". The Ok button also closes it, destroying the web view first.
 */
using UnityEngine;

public class UIPopupNotice : UIPopupBase
{
	private Transform transRoot;
	private UISprite ui_body_bg;
	
	private WebViewObject webViewObject;
	
	public string notice_id { get; set; }
	
	public static UIPopupBase Push()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_notice");
		return popup;
	}

	protected override void OnAwake ()
	{
		transRoot = transform;
		ui_body_bg = transRoot.FindChild("ui_bg/body_bg").GetComponent< UISprite >();

		Transform btn_ok = transRoot.FindChild("btn_ok");
		FGEventListener.Get(btn_ok.gameObject).onClick = OnClickOK;
	}

	protected override void OnStart ()
	{
		Vector4 margins = GetScreenMargins();
		string noticeURL = ApiManager.GetNoticePageURL(notice_id);

		webViewObject = 
			(new GameObject("WebViewNotice")).AddComponent<WebViewObject>();

		webViewObject.Init(
			(msg) =>
			{
				if (msg.Equals("close") || msg.Equals("back"))
				{
					OnClickOK();
				}
			}
			);

		webViewObject.LoadURL(noticeURL);
		webViewObject.SetVisibility(true);
		// The Vector4 holds left, top, right and bottom in the same order that SetMargins takes
		// them.
		webViewObject.SetMargins((int)margins.x, (int)margins.y, (int)margins.z, (int)margins.w);
	}

	public override bool OnKeyBack()
	{
		// 뒤로 가기 버튼이 보이지 않으므로 사용시 처리 없음
		return false;
	}

	private void OnClickOK()
	{
		OnPopupBtnSound();

		if (webViewObject != null)
		{
			GameObject.Destroy(webViewObject.gameObject);
			webViewObject = null;
		}
		
		OnPopupOk();
	}
	
	private Vector4 GetScreenMargins()
	{
		int width = UnityEngine.Screen.width;
		int height = UnityEngine.Screen.height;
		
		float cx = width * 0.5f;
		float cy = height * 0.5f;
		// The bounds are in UI units for a 1136-high layout, so only the screen height sets the
		// scale to pixels.
		float normalize_ratio = height / 1136f;
		
		var bound = ui_body_bg.CalculateBounds(transRoot);
		Vector2 left_bottom = bound.min;
		Vector2 right_top = bound.max;
		
		// left
		float left = cx + left_bottom.x * normalize_ratio + 2;
		// right
		float right = cx - right_top.x * normalize_ratio + 2;
		// top
		float top = cy - right_top.y * normalize_ratio + 2;
		// bottom
		float bottom = cy + left_bottom.y * normalize_ratio + 2;
		
		// Example on a 640x1136 screen with bounds from (-300,-400) to (300,450): the ratio is 1
		// and the centre is (320,568), giving left 22, right 22, top 120 and bottom 170; the +2
		// moves each edge 2 pixels inside the background.
		return new Vector4( left, top, right, bottom);
	}	
	
}
