/*
 * A common popup whose icon sprite comes from a fixed enum-to-sprite table; the icon starts blank
 * and changes only through SetIcon.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCommonWithIcon : UIPopupCommon {
	public enum IconType {
		Warning = 0,
		Erorr,
		Friend,
		Lock
	}
	
	UISprite SpriteIcon { get; set; }
	Dictionary<IconType, string> iconDic;

	protected override void OnAwake ()
	{
		base.OnAwake();
		SpriteIcon = transform.FindChild("icon").GetComponent<UISprite>();
		SpriteIcon.spriteName = string.Empty;

		iconDic = new Dictionary<IconType, string>();
		iconDic[IconType.Warning] = "icon_alert";
		iconDic[IconType.Erorr] = "unit_pop_icon_02";
		iconDic[IconType.Friend] = "icon_pop_friend";
		iconDic[IconType.Lock] = "unit_pop_icon_03";

	}

	protected override void OnStart ()
	{
	}

	/// <summary>
	/// Unknown enum values leave the icon unchanged; known ones set the sprite and resize it to its
	/// native size.
	/// </summary>
	public void SetIcon(IconType type)
	{
		if(iconDic.ContainsKey(type)) {
			SpriteIcon.spriteName = iconDic[type];
			SpriteIcon.MakePixelPerfect();
		}
	}

	public static UIPopupBase Push()
	{
		return UIPopupBase.Push("ui_popup_common_with_icon");
	}
}
