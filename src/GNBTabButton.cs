using UnityEngine;
using System;

/// <summary>
/// A tab of the navigation's bottom bar. It stands for the root layer layerMode, is lit while a
/// layer under that root shows, and carries a count badge (hidden at 0) and an event mark. A tap
/// is reported through onClick.
/// </summary>
public class GNBTabButton : MonoBehaviour
{
	public GNBLayerMode layerMode;
	public Action<GNBTabButton> onClick;

	GameObject ui_focus;
	UILabel ui_noti_num;
	GameObject ui_noti_event;

	void Awake()
	{
		Transform trans = transform;
		ui_focus = trans.FindChild("ui_focus").gameObject;
		ui_noti_num = trans.FindChild("ui_noti_num").GetComponent<UILabel>();
		ui_noti_event = trans.FindChild("ui_noti_event").gameObject;
	}

	public void SetTabFocus(bool is_focus)
	{
		ui_focus.SetActive(is_focus);
	}

	public void SetNotiCount(int noti_count)
	{
		ui_noti_num.gameObject.SetActive(noti_count > 0);
		ui_noti_num.text = string.Format("{0}", noti_count);
	}

	public void SetNotiEvent(bool is_event)
	{
		ui_noti_event.SetActive(is_event);
	}

	void OnClick()
	{
		if(onClick != null)
		{
			onClick(this);
		}
	}
}
