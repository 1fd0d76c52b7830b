/*
 * Shows a novel as a paged book popup: the text is split into pages that fit a label, a cover and
 * extra images are inserted, and two page objects take turns as front and back for animated flips.
 * SetNovelTeam stores the novel and the rectangle of the widget it opens from, then ApplyData
 * builds the page list and shows page 0. The open tween grows the front page out of that
 * rectangle, and OnOpenComplete then jumps to the saved page. Drag and slider page changes go
 * through SetBookPageControl, which clamps the target, animates, sets currentPage and then saves
 * the page. is_tweening is shared by all of these to block input and overlapping flips.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class UIPopupNovelView : UIPopupBase
{
	//top
	Transform transTop;

	//top slide
	Transform transContents;

	//top ui
	UISprite btn_close;
	GameObject ui_page_bar;
	UILabel ui_page_num;
	UISlider ui_page_slider;

	//novel
	ExportNovelPerson novelPerson;
	[SerializeField] List<PageData> pageDataList;
	Vector3 world_position;
	Vector2 widget_size;

	//novel view
	bool is_tweening;
	/// <summary>
	/// Starts at -1 so that the first SetBookPageControl(0, true) from ApplyData does not match it
	/// and is not skipped by the equality check.
	/// </summary>
	int _current_page = -1;
	int currentPage {
		get {
			return _current_page;
		}
		// Also moves the slider to the matching fraction, e.g. page 3 with max_page 12 gives 0.25,
		// and refreshes the page number label.
		set {
			_current_page = value;
			ui_page_slider.value = (float)_current_page / max_page;
			SetPageBarNumber(_current_page);
		}
	}
	/// <summary>
	/// Index of the last page rather than the page count, so page numbers are zero-based with the
	/// cover as page 0.
	/// </summary>
	int max_page;

	//bookpage
	UINovelBookPage bookpage_front;
	/// <summary>
	/// The front page is the visible one and the back page is prepared for the next flip;
	/// SwapBookPage exchanges the two roles.
	/// </summary>
	UINovelBookPage bookpage_back;

	/// <summary>
	/// For Image pages, value is the image resource name; for Text pages, it is the page's markup
	/// text.
	/// </summary>
	[System.Serializable]
	public struct PageData
	{
		public PageType type;
		public string value;
		public PageData(PageType type, string value) {
			this.type = type;
			this.value = value;
		}
	}

	public enum PageType
	{
		Text,
		Image,
	}

	bool _is_show_menu = true;
	/// <summary>
	/// True slides the close button and page bar into view and fades the page titles out; false
	/// slides them off screen and fades the titles in, so titles show only while the menu is
	/// hidden.
	/// </summary>
	public bool IsShowMenu {
		get { return _is_show_menu; }
		set 
		{ 
			_is_show_menu = value;

			if (_is_show_menu) {
				TweenPosition.Begin(btn_close.gameObject, 0.1f, new Vector3(-270, 494, 0));
				TweenPosition.Begin(ui_page_bar, 0.1f, new Vector3(0, -540, 0));
				bookpage_back.ShowTitleSmooth(false);
				bookpage_front.ShowTitleSmooth(false);
			}
			else
			{
				TweenPosition.Begin(btn_close.gameObject, 0.1f, new Vector3(-270, 600, 0));
				TweenPosition.Begin(ui_page_bar, 0.1f, new Vector3(0, -640, 0));
				bookpage_back.ShowTitleSmooth(true);
				bookpage_front.ShowTitleSmooth(true);
			}
		}
	}

	DataManager dataManager;

	/// <summary>
	/// Finds the UI children and wires the input callbacks; the order of the book page steps below
	/// matters.
	/// </summary>
	protected override void OnAwake()
	{
		dataManager = DataManager.Instance;

		Transform transRoot = transform;

		//top
		transTop = transRoot.FindChild("ui_top");

		//top ui
		btn_close = transTop.FindChild("btn_close").GetComponent<UISprite>();
		FGEventListener.Get(btn_close.gameObject).onClick = OnClickClose;

		ui_page_bar = transTop.FindChild("ui_page_bar").gameObject;

		ui_page_num = transTop.FindChild("ui_page_bar/ui_page_num").GetComponent<UILabel>();

		ui_page_slider = transTop.FindChild("ui_page_bar/ui_slider").GetComponent<UISlider>();
		EventDelegate.Set(ui_page_slider.onChange, OnPageBarChange);
		ui_page_slider.onDragFinished = OnPageBarDragFinished;

		var ui_drag_box = transRoot.FindChild("ui_drag_box").gameObject;
		FGEventListener.Get(ui_drag_box).onClick = OnClickDragBox;
		FGEventListener.Get(ui_drag_box).onPress = OnPressDragBox;
		FGEventListener.Get(ui_drag_box).onDrag = OnDragDragBox;

		//top slide
		transContents = transRoot.FindChild("ui_contents");
		bookpage_front = transRoot.FindChild("ui_contents/ui_bookpage").gameObject.AddComponent<UINovelBookPage>();
		// The component is added to the front page before it is cloned, so the copy made here
		// carries its own UINovelBookPage and becomes the back page.
		bookpage_back = NGUITools.AddChild(bookpage_front.transform.parent.gameObject, bookpage_front.gameObject).GetComponent<UINovelBookPage>();

		// Puts the front page's panel above the back page's; SwapBookPage later keeps this depth
		// with whichever object is front.
		bookpage_front.cache_panel.depth++;
	}

	protected override void OnStart()
	{
		IsShowMenu = false;
	}

	/// <summary>
	/// The open and close tweens read world_pos and world_size as the rectangle the page grows from
	/// and shrinks back into.
	/// </summary>
	public void SetNovelTeam(ExportNovelPerson novel_person, Vector3 world_pos, Vector2 world_size) {
		novelPerson = novel_person;
		world_position = world_pos;
		widget_size = world_size;

		ApplyData();
	}

	void ApplyData() 
	{
		if (novelPerson == null) return;

		// The front page's text label sets the wrap size, so every text page is cut to fit that
		// label.
		pageDataList = GetTextPageList(bookpage_front.ui_text);
		// E.g. a cover plus 10 text pages gives Count 11 and max_page 10.
		max_page = pageDataList.Count - 1;

		bookpage_back.SetTitleName(novelPerson.title);
		bookpage_front.SetTitleName(novelPerson.title);

		// One slider step per page, so the slider snaps to page positions.
		ui_page_slider.numberOfSteps = max_page + 1;

		SetBookPageControl(0, true);
	}

	/// <summary>
	/// Builds the pages in three passes: the cover at index 0, then text chunks that each fit
	/// targetLabel, then extra images inserted at their page indexes.
	/// </summary>
	List<PageData> GetTextPageList(UILabel targetLabel) {
		var list = new List<PageData>();
		if (novelPerson == null) return list;

		// cover
		list.Add(new PageData(PageType.Image, novelPerson.res_cover));

		// text
		var full_text = ResourceHelper.LoadNovelText(novelPerson.res_text);
		if (full_text != null) {
			string resultText = null;
			string newText = full_text;
			BetterList<Color> colors = new BetterList<Color>();
			// Each pass wraps the remaining text into the label: resultText is what fits on this
			// page and strOffset is where the leftover starts.
			while (newText.Length > 0) {
				// Split the text at new wrapping point.
				int strOffset = 0;
				// The loop ends when Wrap returns true, which in NGUI means the text passed in fit
				// entirely, or when no text is left.
				bool split = targetLabel.Wrap(newText, out resultText, true, out strOffset);

				// Count the number of opened symbols.
				int retVal = 0;
				// The style flags and color stack are reset for each page, and the stack is seeded
				// with black as its base so that only colors pushed above it are carried over.
				bool bold = false;
				bool italic = false;
				bool underline = false;
				bool strikethrough = false;
				bool ignoreColor = false;
				colors.Clear();
				colors.Add(Color.black);

				// 改行前の有効文字を取得するために、一文字ずつ解析するのがちょっと無駄処理臭いけど
				int i = 0;
				// ParseSymbol moves i past each markup tag and updates the flags and color stack;
				// other characters are stepped over one at a time. Afterwards the flags show the
				// tags still open at the end of this page.
				while (i < resultText.Length) {
					if (!NGUIText.ParseSymbol(resultText, ref i, colors, false,
						ref retVal, ref bold, ref italic, ref underline, ref strikethrough, ref ignoreColor)) {
						++i;
					}
				}

                // Prepend non-closed symbols at the beginning.
				var prefix = new StringBuilder();
				// Reopens those tags at the start of the next page so styling carries over; e.g. a
				// page that ends inside "[b]" text makes the next chunk start with "[b]".
				if (bold) prefix.Append("[b]");
				if (italic) prefix.Append("[i]");
				if (underline) prefix.Append("[u]");
				if (strikethrough) prefix.Append("[s]");
				if (ignoreColor) prefix.Append("[c]");
				// Each color still open above the base is reopened as [RRGGBB], from bottom to top
				// of the stack.
				for (int j = 1; j < colors.size; ++j) {
					var c = colors[j];
					prefix.Append('[');
					prefix.Append(NGUIText.EncodeColor24(c));
					prefix.Append(']');
				}

				// pageに改行位置から表示開始する文字を代入
				list.Add(new PageData(PageType.Text, resultText));

				// 改行位置以降の文字を新文字の先頭に足して、改行した時に次ページに残りの文字が表示されるようにする
				prefix.Append(newText.Substring(strOffset));
				// The next pass works on the reopened tags followed by everything after the wrap
				// point.
				newText = prefix.ToString();

				if (split) break;
			}
		}

		// plus image
		if (novelPerson.exNovelPageList != null && novelPerson.exNovelPageList.Count > 0) {
			for (int i = 0; i < novelPerson.exNovelPageList.Count; i++) {
				var data = novelPerson.exNovelPageList[i];
				// Pages below 1 are raised to 1 so the cover stays first; e.g. with 5 pages, page
				// 2 is inserted at index 2 and page 9 is appended.
				int page = data.page < 1 ? 1 : data.page;

				if (page < list.Count) {
					list.Insert(page, new PageData(PageType.Image, data.res_image));
				} else {
					list.Add(new PageData(PageType.Image, data.res_image));
				}
			}
		}

		return list;
	}

	/// <summary>
	/// Shows the navigation layer again after the open tween hid it, marks the novel as read,
	/// records it in the history and loads its saved page. User info is saved only when
	/// ReadNovelNewLabel returns true.
	/// </summary>
	public override void OnOpenComplete ()
	{
		is_tweening = false;

		if (UIGlobalNavigation.Instance.currentLayer != null) {
			UIGlobalNavigation.Instance.currentLayer.gameObject.SetActive(true);
		}

		int novelPage = 0;

		if (novelPerson != null) {
			novelPerson.IsNewNovel = false;
			novelPage = dataManager.GetNovelPage(novelPerson.pidx);
			dataManager.AddNovelPersonHistory(novelPerson.pidx);

			if (dataManager.ReadNovelNewLabel(novelPerson.pidx)) {
				dataManager.SaveNovelUserInfo();
			}
		}
		
		// A saved page of 0 needs no jump because ApplyData already shows page 0; any other page
		// gets an animated flip, which is allowed because is_tweening was just cleared.
		if (novelPage > 0) {
			SetBookPageControl(novelPage, false);
		}
	}

	/// <summary>
	/// Blocks input with is_tweening, hides the navigation layer and fades the background alpha to
	/// 1 over 0.2 s; onFinish fires only from that fade.
	/// </summary>
	protected override void OnPopupTweenOpen (System.Action onFinish)
	{
		is_tweening = true;

		if (UIGlobalNavigation.Instance.currentLayer != null) {
			UIGlobalNavigation.Instance.currentLayer.gameObject.SetActive(false);
		}

		IsShowMenu = false;
		var tp = new Holoville.HOTween.TweenParms();
		tp.Ease(Holoville.HOTween.EaseType.Linear);
		tp.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
		tp.Prop("BGAlpha", (object)1f);
		tp.OnComplete(() => {
			onFinish();
		});
		Holoville.HOTween.HOTween.To(this, 0.2f, tp);

		// The front page starts at the source widget's world position, scaled so its image covers
		// widget_size; e.g. a 200x300 widget over a 600x900 image gives a scale of 1/3. It then
		// tweens to full size in the same 0.2 s.
		var transform = bookpage_front.transform;
		transform.position = world_position;

		var img_size = bookpage_front.GetImageSize();
		transform.localScale = new Vector3(widget_size.x / img_size.x, widget_size.y / img_size.y);
		tp = new Holoville.HOTween.TweenParms();
		tp.Ease(Holoville.HOTween.EaseType.Linear);
		tp.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
		tp.Prop("localPosition", Vector3.one);
		tp.Prop("localScale", Vector3.one);
		Holoville.HOTween.HOTween.To(transform, 0.2f, tp);
	}

	/// <summary>
	/// First flips back to page 0, which calls back at once if already there, then fades the
	/// background out and shrinks the front page back into the source rectangle.
	/// </summary>
	protected override void OnPopupTweenClose (System.Action onFinish)
	{
		Holoville.HOTween.TweenParms tp = null;

		IsShowMenu = false;
		
		SetBookPageControl(0, false, () => {
			is_tweening = true;

			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.Linear);
			tp.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
			tp.Prop("BGAlpha", (object)0f);
			tp.OnComplete(() => {
				onFinish();
			});
			Holoville.HOTween.HOTween.To(this, 0.2f, tp);

			var transform = bookpage_front.transform;
			var img_size = bookpage_front.GetImageSize();
			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.Linear);
			tp.UpdateType(Holoville.HOTween.UpdateType.TimeScaleIndependentUpdate);
			tp.Prop("position", world_position);
			tp.Prop("localScale", new Vector3(widget_size.x / img_size.x, widget_size.y / img_size.y));
			Holoville.HOTween.HOTween.To(transform, 0.2f, tp);
		});
	}

	#region UI Control

	/// <summary>
	/// Shows the zero-based page over max_page, e.g. "3 / 12", with the total in grey markup.
	/// </summary>
	void SetPageBarNumber(int page) {
		ui_page_num.text = string.Format("{0} [737373FF]/ {1}[-]", page, max_page);
	}

	/// <summary>
	/// While the slider is dragged, only the number follows it; the page flips when the drag
	/// finishes.
	/// </summary>
	void OnPageBarChange() {
		// The fraction is scaled and truncated, e.g. 0.49 with max_page 10 gives page 4.
		int page = (int)(ui_page_slider.value * max_page);
		SetPageBarNumber(page);
	}

	void OnPageBarDragFinished() {
		int page = (int)(ui_page_slider.value * max_page);
		SetBookPageControl(page, false, () => {
			SaveNovelViewPage();
		});
	}

	void OnClickClose() {
		// Ignored during open, close and flip animations.
		if (is_tweening) return;

		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		OnPopupCancel();
	}

	void OnClickDragBox() {
		if (is_tweening) return;
		
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		IsShowMenu = !IsShowMenu;
	}

	/// <summary>
	/// Set on press and cleared after the first flip, so one press flips at most one page however
	/// far the drag goes.
	/// </summary>
	bool is_pressbox;
	void OnPressDragBox(bool pressed) {
		is_pressbox = pressed;
	}

	void OnDragDragBox(Vector2 delta) {
		if (is_pressbox) {
			var totalDelta = UICamera.currentTouch.totalDelta;
			var sqrMagnitude = totalDelta.sqrMagnitude;
			// A squared distance over 400 means the total drag since the press exceeds 20 px.
			if (sqrMagnitude > 400) { //20px以上のドラッグ
				is_pressbox = false;
				// The dominant axis decides: dragging right or down goes forward, and dragging
				// left or up goes back.
				if (Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y)) { //横方向のドラッグ
					if (totalDelta.x > 0) {
						NextBookPage();
					} else {
						PrevBookPage();
					}
				} else {
					if (totalDelta.y > 0) {
						PrevBookPage();
					} else {
						NextBookPage();
					}
				}
			}
		}
	}
	#endregion

	#region UI Book Page

	/// <summary>
	/// Swaps the references but keeps each panel's depth and sortingOrder with its role, so
	/// whichever object is now front draws on top.
	/// </summary>
	void SwapBookPage() {
		var temp = bookpage_front;
		int depth = bookpage_front.cache_panel.depth;
		int back_depth = bookpage_back.cache_panel.depth;
		int sortingOrder = bookpage_front.cache_panel.sortingOrder;
		int back_sortingOrder = bookpage_back.cache_panel.sortingOrder;

		bookpage_front = bookpage_back;
		bookpage_back = temp;

		bookpage_front.cache_panel.depth = depth;
		bookpage_front.cache_panel.sortingOrder = sortingOrder;
		bookpage_back.cache_panel.depth = back_depth;
		bookpage_back.cache_panel.sortingOrder = back_sortingOrder;
	}

	void SaveNovelViewPage () {
		if (novelPerson == null) return;

		// Saves user info only when SetNovelPage returns true.
		if (dataManager.SetNovelPage(novelPerson.pidx, currentPage)) {
			dataManager.SaveNovelUserInfo();
		}
	}

	void PrevBookPage() {
		SetBookPageControl(currentPage - 1, false, () => {
			SaveNovelViewPage();
		});
	}

	void NextBookPage() {
		SetBookPageControl(currentPage + 1, false, () => {
			SaveNovelViewPage();
		});
	}

	/// <summary>
	/// Clamps the target to 0..max_page, so e.g. PrevBookPage on page 0 asks for 0 and only runs
	/// onComplete. With no novel or the same page, onComplete runs at once. With is_force, the page
	/// is set without animation.
	/// </summary>
	void SetBookPageControl (int change_page, bool is_force, System.Action onComplete = null) {
		if (change_page < 0) change_page = 0;
		else if (change_page > max_page) change_page = max_page;

		if (novelPerson == null || currentPage == change_page) {
			if (onComplete != null) onComplete();
			return;
		}

		if (is_force) {
			// ByPass
			currentPage = change_page;
			SetNovelBookPage(bookpage_front, change_page);
			bookpage_back.gameObject.SetActive(true);
			bookpage_back.gameObject.SetActive(false);

			if (onComplete != null) onComplete();
			return;
		}

		// A non-forced request during an animation is dropped and its onComplete is not called.
		if (is_tweening) return;
		
		var trans_back = bookpage_back.transform;
		var trans_front = bookpage_front.transform;

		bookpage_back.gameObject.SetActive(true);
		SetNovelBookPage(bookpage_back, change_page);
		is_tweening = true;
		
		Holoville.HOTween.TweenParms tp = null;

		// Going back: the front page slides left off screen while the back page, already showing
		// the target, grows from 0.95 to full size behind it. At the end, the old front is hidden
		// and the roles swap.
		if (currentPage > change_page) {
			trans_back.localPosition = Vector3.zero;
			trans_back.localScale = new Vector3(0.95f, 0.95f);

			var sequence = new Holoville.HOTween.Sequence();
			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.EaseInQuad);
			tp.Prop("localPosition", new Vector3(-700, 0));
			sequence.Append(Holoville.HOTween.HOTween.To(trans_front, 0.3f, tp));

			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.EaseInQuad);
			tp.Prop("localScale", Vector3.one);
			sequence.Insert(0, Holoville.HOTween.HOTween.To(trans_back, 0.3f, tp));
			
			sequence.ApplyCallback(Holoville.HOTween.CallbackType.OnComplete, () => {
				is_tweening = false;
				bookpage_front.gameObject.SetActive(false);
				
				SwapBookPage();

				if (onComplete != null) onComplete();
			});
			
			Holoville.HOTween.HOTween.Play(sequence);

		} else {
			trans_back.localPosition = new Vector3(-700, 0);
			trans_back.localScale = Vector3.one;
			trans_front.localScale = Vector3.one;
			
			SwapBookPage();

			var sequence = new Holoville.HOTween.Sequence();
			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.EaseOutQuad);
			tp.Prop("localPosition", Vector3.zero);
			sequence.Append(Holoville.HOTween.HOTween.To(trans_back, 0.3f, tp));

			tp = new Holoville.HOTween.TweenParms();
			tp.Ease(Holoville.HOTween.EaseType.EaseOutQuad);
			tp.Prop("localScale", new Vector3(0.95f, 0.95f));
			sequence.Insert(0, Holoville.HOTween.HOTween.To(trans_front, 0.3f, tp));
			
			sequence.ApplyCallback(Holoville.HOTween.CallbackType.OnComplete, () => {
				is_tweening = false;
				bookpage_back.gameObject.SetActive(false);

				if (onComplete != null) onComplete();
			});
			
			Holoville.HOTween.HOTween.Play(sequence);
		}

		// Set when the flip starts rather than when it ends, so the slider and number update at
		// once and later requests compare against the target.
		currentPage = change_page;
	}

	/// <summary>
	/// page indexes pageDataList directly, so callers pass a clamped value. Titles on text pages
	/// follow !IsShowMenu, matching the fades in IsShowMenu.
	/// </summary>
	void SetNovelBookPage(UINovelBookPage bookpage, int page) {
		bookpage.SetPageNumber(page, max_page);

		var data = pageDataList[page];
		if (data.type == PageType.Image) {
			bookpage.SetImageView(data.value);
		} else {
			bookpage.SetTextView(data.value, !IsShowMenu);
		}
	}

	/// <summary>
	/// One page's visuals. is_image records whether an image is showing, so titles stay hidden on
	/// image pages.
	/// </summary>
	class UINovelBookPage : MonoBehaviour
	{
		[SerializeField] bool is_image;

		UISprite ui_bg;
		UITexture ui_image;
		UILabel ui_title;
		public UILabel ui_text;
		UILabel ui_page;

		/// <summary>
		/// The panel whose depth and sortingOrder SwapBookPage trades between the two pages.
		/// </summary>
		public UIPanel cache_panel;

		void Awake()
		{
			var transform = this.transform;
			cache_panel = transform.GetComponent<UIPanel>();

			ui_bg = transform.FindChild("ui_bg").GetComponent<UISprite>();
			ui_image = transform.FindChild("ui_image").GetComponent<UITexture>();
			ui_title = transform.FindChild("ui_title").GetComponent<UILabel>();
			ui_text = transform.FindChild("ui_text").GetComponent<UILabel>();
			ui_page = transform.FindChild("ui_page").GetComponent<UILabel>();

			ui_text.SendMessage("OnStart");
		}

		public bool ShowTitle {
			set {
				ui_title.gameObject.SetActive(is_image ? false : value);
			}
		}

		public Vector2 GetImageSize() {
			return new Vector2(ui_image.width, ui_image.height);
		}

		public void SetTitleName(string name) {
			ui_title.text = name;
		}

		public void SetPageNumber(int page, int max) {
			ui_page.text = string.Format("[7E7E7E]{0}[-] [B7B7B7]/ {1}[-]", page, max);
		}

		public void SetImageView(string novel_image) {
			is_image = true;
			// show
			ui_bg.gameObject.SetActive(false);
			ui_image.mainTexture = ResourceHelper.LoadNovelImage(novel_image);
			ui_image.gameObject.SetActive(true);
			// hide
			ui_text.enabled = false;
			ui_page.gameObject.SetActive(false);
			ui_title.gameObject.SetActive(false);
		}

		public void SetTextView(string novel_text, bool show_title) {
			is_image = false;
			// show
			ui_bg.gameObject.SetActive(true);
			// hide
			ui_image.gameObject.SetActive (false);
			// show text
			ui_text.text = novel_text;
			ui_text.enabled = true;
			ui_page.gameObject.SetActive (true);
			// show title
			ui_title.gameObject.SetActive(show_title);
		}

		/// <summary>
		/// Showing first activates the title on text pages so the fade is visible; hiding only
		/// fades the alpha and leaves the object active.
		/// </summary>
		public void ShowTitleSmooth(bool is_show) {
			if (is_show && !is_image) ui_title.gameObject.SetActive(true);
			TweenAlpha.Begin(ui_title.gameObject, 0.1f, is_show ? 1f : 0f);
		}
	}

	#endregion
}
