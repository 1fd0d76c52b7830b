/*
 * Lists the cutscene text pages shown so far in a scrolling table. SetLogDataList stores the given
 * list, and LoadDataList rebuilds the rows from it. Old rows are destroyed, one copy of the hidden
 * ui_log_item template is added per entry, the speaker colour alternates each time the speaker
 * changes, and the view is scrolled to the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupCutSceneLog : UIPopupBase
{
	GameObject prefab_log_item;
	
	UIScrollView ui_scroll;
	UITable ui_table;
	
	UIScrollBar ui_scrollbar;

	List<CutSceneLogData> wordLogDataList;
	
	Color color_green = new Color (168f/255f, 1f, 0);
	Color color_blue = new Color (38f/255f, 156f/255f, 1f);
	
	protected override void OnAwake()
	{
		Transform cachedTransform = transform;
		
		ui_scroll = cachedTransform.FindChild("ui_scroll").GetComponent<UIScrollView>();
		ui_table = cachedTransform.FindChild("ui_scroll/ui_table").GetComponent<UITable>();
		
		ui_scrollbar = cachedTransform.FindChild("ui_scrollbar").GetComponent<UIScrollBar>();
		
		FGEventListener.Get(cachedTransform.FindChild("btn_close").gameObject).onClick = OnClickClose;
		
		// The item is a template: it stays inactive, and LoadDataList clones it for each row.
		prefab_log_item = cachedTransform.FindChild ("ui_log_item").gameObject;
		prefab_log_item.SetActive(false);
	}
	
	protected override void OnStart()
	{
		if (popupRoot != null)
		{
			BGColor = new Color (1f/255f, 23f/255f, 39f/255f, 240f/255f);
		}
	}
	
	void OnClickClose()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		base.OnPopupOk();
	}
	
	public void SetLogDataList(List<CutSceneLogData> logList)
	{
		wordLogDataList = logList;
		LoadDataList();
	}
	
	void LoadDataList()
	{
		Transform cachedTransform = ui_table.transform;
		
		// Children are destroyed back to front; DetachChildren then unparents any that remain, so
		// Reposition lays out only the new rows.
		for (int i = cachedTransform.childCount - 1; i >= 0; i--)
		{
			NGUITools.Destroy(cachedTransform.GetChild(i).gameObject);
		}
		
		cachedTransform.DetachChildren();
		
		if (wordLogDataList != null)
		{
			string prev_name = null;
			bool is_hover = false;
			Color hover_color = color_green;
			for (int i = 0; i < wordLogDataList.Count; i++)
			{
				CutSceneLogData logData = wordLogDataList[i];
				
				GameObject item = NGUITools.AddChild(ui_table.gameObject, prefab_log_item);
				item.SetActive(true);
				
				item.name = string.Format("item_{0}", i);
				
				Transform ui_item = item.transform;
				
				UISprite ui_bg = item.GetComponent<UISprite>();
				UISprite ui_arrow = ui_item.FindChild("ui_arrow").GetComponent<UISprite>();
				UILabel ui_name 	= ui_item.FindChild("ui_name").GetComponent<UILabel>();
				UILabel ui_word 	= ui_item.FindChild("ui_word").GetComponent<UILabel>();
				
				// The colour flips whenever the speaker differs from the previous row, so
				// consecutive lines by one speaker share a colour. Example: speakers A, A, B, A
				// give green, green, blue, green; the first row turns green because prev_name
				// starts null.
				if (logData.name.Equals(prev_name) == false)
				{
					is_hover = !is_hover;
				}
				
				if (is_hover)
				{
					ui_arrow.color = color_green;
					ui_name.color = color_green;
				}
				else
				{
					ui_arrow.color = color_blue;
					ui_name.color = color_blue;
				}
				
				ui_name.text = logData.name;
				ui_word.text = logData.word;
				
				ui_bg.ResetAnchors();
				ui_bg.UpdateAnchors();
				
				prev_name = logData.name;
			}
		}
		
		// Reposition lays out the rows before ResetPosition measures the content; when the content
		// is taller than the view, the scrollbar is set to 1, its end.
		ui_table.Reposition();
		
		ui_scroll.ResetPosition();
		
		if (ui_scroll.shouldMoveVertically)
		{
			ui_scrollbar.value = 1f;
		}
	}
}

/// <summary>
/// One entry per text page, added by the cutscene in display order.
/// </summary>
[System.Serializable]
public class CutSceneLogData
{
	public string name;
	public string word;
	
	public CutSceneLogData(string name, string word)
	{
		this.name = name;
		this.word = word;
	}
}
