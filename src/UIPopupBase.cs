using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Base of every popup, and the popup stack. Push puts a popup on top of the scene's UI, in a
/// holder (popupRoot) with its own panel depth and a dimming background; Pop closes it (with the
/// close tween when popupTween is Tween) and destroys the holder. A button of the popup answers
/// through OnPopupOk, OnPopupCancel or OnPopupCustom, which fill popupParam and call
/// onPopupMessage; the popup stays open until its owner pops it.
/// </summary>
public class UIPopupBase : MonoBehaviour
{
	/// <summary>
	/// What the last button of the popup reported.
	/// </summary>
	public class PopupParam
	{
		public UIPopupMsg	msg;
		public int			param;
		public object		obj;
	}

	const string	prefabPath = "prefabs/PopupUI/";
	const float		tweenDuration = 0.2f;
	const float		defaultBGAlpha = 0.7f;
	// Each popup sits this many panel depths above the one below it.
	const int		depthStep = 10;
	// Panel depth of the lowest popup, above the layers of the scene.
	protected const int PopupBaseDepth = 1000;

	// Prefabs whose popup class does not follow from their name; every other name gives the class
	// of the same name, or UIPopupCommon.
	static readonly Dictionary<string, Type> prefabTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
	{
		{ "ui_popup_unit_detail_friend", typeof(UIPopupUnitDetail) },
		{ "ui_popup_unit_detail_small", typeof(UIPopupUnitDetail) },
		{ "ui_popup_unit_friend_sort", typeof(UIPopupUnitSort) },
		{ "ui_popup_unit_book_sort", typeof(UIPopupUnitSort) },
		{ "ui_popup_game_revive_waiting", typeof(UIPopupExitGameConfirm) },
		{ "ui_popup_restore_id", typeof(UIPopupCommonTitle) },
	};

	static List<UIPopupBase> popupList = new List<UIPopupBase>();
	static Transform popupRootTrans;

	public PopupMessage		onPopupMessage;
	public PopupParam		popupParam = new PopupParam();
	public UIPopupTween		popupTween = UIPopupTween.Tween;
	public Action			onClickBackground;

	[SerializeField] protected UILabel popupTitle;
	[SerializeField] UILabel popupText;

	protected GameObject	popupRoot;
	UISprite				ui_bg;
	bool					is_closing;

	#region property
	public string PopupTag { get; set; }

	/// <summary>
	/// The part of the popup that the open and close tweens scale; the whole popup when null.
	/// </summary>
	public GameObject Center { get; set; }

	/// <summary>
	/// Where the popup's text label has a UIInput, the text is what was typed into it.
	/// </summary>
	public string PopupText
	{
		get
		{
			if(popupText == null) return null;
			UIInput input = popupText.GetComponent<UIInput>();
			return input != null ? input.value : popupText.text;
		}
		set
		{
			if(popupText == null) return;
			popupText.text = value;
			UIInput input = popupText.GetComponent<UIInput>();
			if(input != null) input.value = value;
		}
	}

	public string PopupTitle
	{
		set { if(popupTitle != null) popupTitle.text = value; }
	}

	/// <summary>
	/// A key with no text leaves the current text unchanged.
	/// </summary>
	public string PopupTextKey
	{
		set
		{
			string text = Singleton<DataManager>.Instance.GetGameText(value);
			if(text != null) PopupText = text;
		}
	}

	public string PopupTitleKey
	{
		set
		{
			string text = Singleton<DataManager>.Instance.GetGameText(value);
			if(text != null) PopupTitle = text;
		}
	}

	/// <summary>
	/// Shows or hides the popup with its background; a hidden popup stays on the stack.
	/// </summary>
	public bool PopupEnable
	{
		get { return (popupRoot != null ? popupRoot : gameObject).activeSelf; }
		set { (popupRoot != null ? popupRoot : gameObject).SetActive(value); }
	}

	public bool BGEnable
	{
		set { if(ui_bg != null) ui_bg.gameObject.SetActive(value); }
	}

	/// <summary>
	/// Tweened by name ("BGAlpha") in the open and close tweens.
	/// </summary>
	public float BGAlpha
	{
		get { return ui_bg != null ? ui_bg.alpha : 0f; }
		set { if(ui_bg != null) ui_bg.alpha = value; }
	}

	public Color BGColor
	{
		set { if(ui_bg != null) ui_bg.color = value; }
	}
	#endregion

	#region virtual function
	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	public virtual void OnOpenComplete()
	{
	}

	protected virtual void OnDestoryPopup()
	{
	}

	/// <summary>
	/// The base popup has no button layout of its own; popups with Ok and Cancel buttons override
	/// this.
	/// </summary>
	public virtual void SetButtonType(UIPopupButtonType type)
	{
	}

	/// <summary>
	/// The back key answers Cancel; true tells the caller that the key was used.
	/// </summary>
	public virtual bool OnKeyBack()
	{
		OnPopupCancel();
		return true;
	}

	/// <summary>
	/// Only msg changes, so a param or obj set before stays for the handler.
	/// </summary>
	public virtual void OnPopupOk()
	{
		popupParam.msg = UIPopupMsg.Ok;
		SendPopupMessage();
	}

	public virtual void OnPopupCancel()
	{
		popupParam.msg = UIPopupMsg.Cancel;
		SendPopupMessage();
	}

	/// <summary>
	/// The popup grows from 80% of its size while the background fades in; onFinish runs at the end.
	/// </summary>
	protected virtual void OnPopupTweenOpen(Action onFinish)
	{
		Transform target = Center != null ? Center.transform : transform;
		target.localScale = Vector3.one * 0.8f;
		HOTween.To(target, tweenDuration, new TweenParms()
			.Prop("localScale", Vector3.one)
			.Ease(EaseType.EaseOutBack)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate)
			.OnComplete(() => { onFinish(); }));

		float bg_alpha = BGAlpha;
		BGAlpha = 0f;
		HOTween.To(this, tweenDuration, new TweenParms()
			.Prop("BGAlpha", bg_alpha)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate));
	}

	/// <summary>
	/// The reverse of the open tween; onFinish runs when the background has faded out.
	/// </summary>
	protected virtual void OnPopupTweenClose(Action onFinish)
	{
		Transform target = Center != null ? Center.transform : transform;
		HOTween.To(target, tweenDuration, new TweenParms()
			.Prop("localScale", Vector3.one * 0.8f)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate));
		HOTween.To(this, tweenDuration, new TweenParms()
			.Prop("BGAlpha", 0f)
			.UpdateType(UpdateType.TimeScaleIndependentUpdate)
			.OnComplete(() => { onFinish(); }));
	}
	#endregion

	#region function
	void Awake()
	{
		OnAwake();
	}

	void Start()
	{
		OnStart();
		PopupOpen();
	}

	/// <summary>
	/// A popup destroyed without Pop (its object destroyed by its owner) takes its holder along.
	/// </summary>
	void OnDestroy()
	{
		popupList.Remove(this);
		if(!is_closing && popupRoot != null)
		{
			Destroy(popupRoot);
		}
	}

	/// <summary>
	/// Shows the popup and plays its open tween, or completes the opening at once without one.
	/// </summary>
	public void PopupOpen()
	{
		PopupEnable = true;
		if(popupTween == UIPopupTween.Tween)
		{
			OnPopupTweenOpen(OnOpenComplete);
		}
		else
		{
			OnOpenComplete();
		}
	}

	public void OnPopupCustom(int param, object obj = null)
	{
		OnMessageParam(UIPopupMsg.Custom, param, obj);
	}

	public void OnMessageParam(UIPopupMsg msg, int param, object obj)
	{
		popupParam.msg = msg;
		popupParam.param = param;
		popupParam.obj = obj;
		SendPopupMessage();
	}

	protected void OnPopupBtnSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}

	void SendPopupMessage()
	{
		if(onPopupMessage != null)
		{
			onPopupMessage(this);
		}
	}

	void OnClickBG()
	{
		if(onClickBackground != null)
		{
			onClickBackground();
		}
	}

	void DestroyPopup()
	{
		OnDestoryPopup();
		Destroy(popupRoot != null ? popupRoot : gameObject);
	}
	#endregion

	#region static function
	/// <summary>
	/// Makes the popup of prefabs/PopupUI/prefabName; null when the prefab does not load. PopupTag
	/// is the prefab name.
	/// </summary>
	public static UIPopupBase Push(string prefabName)
	{
		GameObject prefab = ResourceHelper.LoadPrefab(prefabPath + prefabName);
		if(prefab == null)
		{
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		Type type = PopupType(prefabName);
		UIPopupBase popup = (UIPopupBase)go.GetComponent(type);
		if(popup == null) popup = (UIPopupBase)go.AddComponent(type);
		popup.PopupTag = prefabName;
		return Push(popup);
	}

	/// <summary>
	/// "ui_popup_Ok" or "ui_popup_OkCancel".
	/// </summary>
	public static UIPopupBase Push(UIPopupPrefab prefab)
	{
		return Push("ui_popup_" + prefab);
	}

	/// <summary>
	/// Puts an object already made on the stack, as a popup: its own UIPopupBase, or a new one.
	/// </summary>
	public static UIPopupBase Push(GameObject go)
	{
		UIPopupBase popup = go.GetComponent<UIPopupBase>();
		if(popup == null) popup = go.AddComponent<UIPopupBase>();
		return Push(popup);
	}

	static UIPopupBase Push(UIPopupBase popup)
	{
		Prune();
		int depth = PopupBaseDepth + popupList.Count * depthStep;

		GameObject holder = NGUITools.AddChild(PopupRoot().gameObject, null);
		holder.name = "popup_root";
		holder.AddComponent<UIPanel>().depth = depth;

		GameObject bg = NGUITools.AddChild(holder, null);
		bg.name = "popup_bg";
		popup.ui_bg = bg.AddComponent<UISprite>();
		popup.ui_bg.SetDimensions(Screen.width, Screen.height);
		popup.ui_bg.depth = -1;
		popup.ui_bg.color = new Color(0f, 0f, 0f, defaultBGAlpha);
		FGEventListener.Get(bg).onClick = popup.OnClickBG;

		// The popup's own panels keep their order, above the holder's.
		UIPanel[] panels = popup.GetComponentsInChildren<UIPanel>(true);
		for(int i = 0; i < panels.Length; i++)
		{
			panels[i].depth += depth + 1;
		}

		Transform trans = popup.transform;
		trans.SetParent(holder.transform, false);
		popup.gameObject.layer = holder.layer;
		popup.popupRoot = holder;
		popupList.Add(popup);
		return popup;
	}

	/// <summary>
	/// Takes the popup off the stack and closes it; null, or a popup already closing, is ignored.
	/// </summary>
	public static void Pop(UIPopupBase popup)
	{
		if(popup == null || popup.is_closing)
		{
			return;
		}
		popup.is_closing = true;
		popupList.Remove(popup);

		if(popup.popupTween == UIPopupTween.Tween && popup.PopupEnable)
		{
			popup.OnPopupTweenClose(popup.DestroyPopup);
		}
		else
		{
			popup.DestroyPopup();
		}
	}

	/// <summary>
	/// The topmost popup that is shown, or null.
	/// </summary>
	public static UIPopupBase CurrentPopup()
	{
		Prune();
		for(int i = popupList.Count - 1; i >= 0; i--)
		{
			if(popupList[i].PopupEnable)
			{
				return popupList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The popup at index from the bottom of the stack.
	/// </summary>
	public static UIPopupBase CurrentPopupIndex(int index)
	{
		Prune();
		return popupList[index];
	}

	public static int PopupCount
	{
		get
		{
			Prune();
			return popupList.Count;
		}
	}

	/// <summary>
	/// Closes every popup at once, without tweens.
	/// </summary>
	public static void Clear()
	{
		Prune();
		List<UIPopupBase> list = new List<UIPopupBase>(popupList);
		popupList.Clear();
		for(int i = list.Count - 1; i >= 0; i--)
		{
			list[i].is_closing = true;
			list[i].DestroyPopup();
		}
	}

	/// <summary>
	/// Popups destroyed with their scene or by their owner leave the stack.
	/// </summary>
	static void Prune()
	{
		popupList.RemoveAll(popup => popup == null);
	}

	/// <summary>
	/// The panel that holds the popups of the scene, under the scene's UI root (whose name and depth
	/// stay), made on first use in each scene.
	/// </summary>
	static Transform PopupRoot()
	{
		if(popupRootTrans == null)
		{
			UIPanel panel = NGUITools.AddChild(NGUITools.CreateUI(false, 8).gameObject, null).AddComponent<UIPanel>();
			panel.name = "ui_popup_root";
			panel.depth = PopupBaseDepth;
			popupRootTrans = panel.transform;
		}
		return popupRootTrans;
	}

	/// <summary>
	/// The UIPopupBase class of the same name as the prefab (snake case to Pascal case, ignoring
	/// case), else the one prefabTypes names, else UIPopupCommon.
	/// </summary>
	static Type PopupType(string prefabName)
	{
		Type type;
		if(prefabTypes.TryGetValue(prefabName, out type))
		{
			return type;
		}
		string name = prefabName.Replace("_", "");
		foreach(Type t in typeof(UIPopupBase).Assembly.GetTypes())
		{
			if(t.IsSubclassOf(typeof(UIPopupBase)) && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase))
			{
				return t;
			}
		}
		return typeof(UIPopupCommon);
	}
	#endregion
}
