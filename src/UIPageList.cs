using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A row of page marks, one for each page from 1 to pageMax, centred on the object. The mark of
/// pageNow is lit, and a tap on a mark reports its page through onClickPage; the owner decides
/// whether to turn to it.
/// </summary>
public class UIPageList : MonoBehaviour
{
	const float markSpacing = 30f;
	const string spriteOn = "page_on";
	const string spriteOff = "page_off";

	public Action<int> onClickPage;

	int page_now;
	int page_max;
	List<UISprite> markList = new List<UISprite>();

	public int pageMax
	{
		get { return page_max; }
		set
		{
			page_max = value;
			MakeMarks();
		}
	}

	public int pageNow
	{
		get { return page_now; }
		set
		{
			page_now = value;
			ShowMarks();
		}
	}

	void MakeMarks()
	{
		for(int i = 0; i < markList.Count; i++)
		{
			Destroy(markList[i].gameObject);
		}
		markList.Clear();

		for(int i = 0; i < page_max; i++)
		{
			int page = i + 1;
			GameObject mark = NGUITools.AddChild(gameObject, null);
			mark.name = "page_" + page;
			mark.transform.localPosition = new Vector3((i - (page_max - 1) * 0.5f) * markSpacing, 0f, 0f);
			markList.Add(mark.AddComponent<UISprite>());
			FGEventListener.Get(mark).onClick = delegate()
			{
				if(onClickPage != null) onClickPage(page);
			};
		}
		ShowMarks();
	}

	void ShowMarks()
	{
		for(int i = 0; i < markList.Count; i++)
		{
			markList[i].spriteName = (i + 1 == page_now) ? spriteOn : spriteOff;
		}
	}
}
