/*
 * Reveals a newly unlocked novel: the title flips in from a 90-degree X rotation over one second
 * while the icon shrinks from 1.8 to normal size over half a second. Only when the icon tween
 * completes are the popup collider and the transparent touch area switched on.
 */
using UnityEngine;
using Holoville.HOTween;

public class UIPopupNewNovel : UIPopupBase 
{
	private Transform trans 				= null;
	private Transform icon 					= null;
	private GameObject touch_screen 		= null;
	
	void Awake()
	{
		trans = transform;
		icon = trans.FindChild("icon");
		icon.localScale = new Vector3(1.8f, 1.8f);

		touch_screen = trans.FindChild("touch_screen").gameObject;
		touch_screen.SetActive(false);

		PopupTitleKey = "novel_new_open";
	}

	void Start()
	{
		// ui_popup_title 턴
		popupTitle.transform.localRotation = Quaternion.Euler(90, 0, 0);
		HOTween.To(popupTitle.transform, 1f, 
			   new TweenParms().Prop("localRotation", Quaternion.Euler(Vector3.zero)).Ease(EaseType.EaseOutCubic) );

		// icon 확대
		HOTween.To(icon, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCubic)
			.OnComplete(delegate {
			// 다 끝나면 버튼 눌리게
			trans.GetComponent<Collider2D>().enabled = true;

			// 투명 터치 영역 enabled
			touch_screen.SetActive(true);
		})
		);
	}
}
