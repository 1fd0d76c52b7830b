using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A grid over a long list that makes only the cells its view can show and reuses them as the
/// list scrolls: each cell is handed back to the maker with the index it shows next, and is named
/// after it (item_00, item_01...). Cells are laid out maxPerLine to a row, top down. The view is
/// the clip region of the panel above the grid; with no clip region every item has a cell. The
/// scroll position runs from 0 (top) to 1 (bottom) and is shown on, and set from, onProgressBar.
/// </summary>
public class UIGridReuse : MonoBehaviour
{
	[SerializeField] int maxPerLine = 1;
	[SerializeField] float cellWidth = 100f;
	[SerializeField] float cellHeight = 100f;

	public UIProgressBar onProgressBar;
	public List<GameObject> reuseCellList = new List<GameObject>();

	Func<GameObject, int, GameObject> onMakeCell;
	int itemCount;
	float scroll;

	int PerLine { get { return Mathf.Max(1, maxPerLine); } }

	float ViewHeight
	{
		get
		{
			UIPanel panel = GetComponentInParent<UIPanel>();
			return panel != null ? panel.baseClipRegion.w : 0f;
		}
	}

	float MaxScroll
	{
		get
		{
			int rows = (itemCount + PerLine - 1) / PerLine;
			return ViewHeight > 0f ? Mathf.Max(0f, rows * cellHeight - ViewHeight) : 0f;
		}
	}

	void Awake()
	{
		if(onProgressBar != null)
		{
			onProgressBar.onChange.Add(new EventDelegate(delegate() { ApplyScroll(onProgressBar.value); }));
		}
	}

	/// <summary>
	/// Shows count items from the top. onMakeCell gets the cell to reuse (null for a new one) and
	/// the item index, and returns the cell filled for that item.
	/// </summary>
	public void InitGrid(int count, Func<GameObject, int, GameObject> onMakeCell)
	{
		this.onMakeCell = onMakeCell;
		itemCount = count;
		scroll = 0f;
		UpdateCells(true);
		ShowProgress();
	}

	/// <summary>
	/// Destroys every cell; the grid is empty until the next InitGrid.
	/// </summary>
	public void ClearGrid()
	{
		for(int i = 0; i < reuseCellList.Count; i++)
		{
			Destroy(reuseCellList[i]);
		}
		reuseCellList.Clear();
		itemCount = 0;
		scroll = 0f;
	}

	/// <summary>
	/// Fills every shown cell again from its item, for when the items changed but not their count.
	/// </summary>
	public void ReFresh()
	{
		UpdateCells(true);
	}

	public void SetProgress(float progress)
	{
		ApplyScroll(progress);
		ShowProgress();
	}

	public float GetProgress()
	{
		float max = MaxScroll;
		return max > 0f ? scroll / max : 0f;
	}

	void ApplyScroll(float progress)
	{
		scroll = Mathf.Clamp01(progress) * MaxScroll;
		UpdateCells(false);
	}

	void ShowProgress()
	{
		if(onProgressBar != null)
		{
			onProgressBar.value = GetProgress();
		}
	}

	/// <summary>
	/// Gives cell k the item firstIndex + k. A cell is filled again only when its item changes,
	/// or for every cell when refill is set.
	/// </summary>
	void UpdateCells(bool refill)
	{
		if(onMakeCell == null)
		{
			return;
		}
		int perLine = PerLine;
		int rows = ViewHeight > 0f ? Mathf.CeilToInt(ViewHeight / cellHeight) + 1 : (itemCount + perLine - 1) / perLine;
		int cellCount = Mathf.Min(itemCount, rows * perLine);
		int firstIndex = Mathf.FloorToInt(scroll / cellHeight) * perLine;

		for(int k = 0; k < Mathf.Max(cellCount, reuseCellList.Count); k++)
		{
			int index = firstIndex + k;
			if(k >= cellCount || index >= itemCount)
			{
				reuseCellList[k].SetActive(false);
				continue;
			}

			GameObject cell = k < reuseCellList.Count ? reuseCellList[k] : null;
			UIReuseCell reuseCell = cell != null ? cell.GetComponent<UIReuseCell>() : null;
			if(cell == null || refill || reuseCell == null || reuseCell.Index != index)
			{
				cell = MakeCell(k, cell, index);
			}
			cell.SetActive(true);
			cell.transform.localPosition = new Vector3((index % perLine) * cellWidth, -(index / perLine) * cellHeight + scroll, 0f);
		}
	}

	GameObject MakeCell(int k, GameObject cell, int index)
	{
		GameObject made = onMakeCell(cell, index);
		Transform trans = made.transform;
		if(trans.parent != transform)
		{
			trans.parent = transform;
			trans.localRotation = Quaternion.identity;
			trans.localScale = Vector3.one;
		}

		UIReuseCell reuseCell = made.GetComponent<UIReuseCell>();
		if(reuseCell == null) reuseCell = made.AddComponent<UIReuseCell>();
		reuseCell.Index = index;
		made.name = string.Format("item_{0:00}", index);

		if(k < reuseCellList.Count) reuseCellList[k] = made;
		else reuseCellList.Add(made);
		return made;
	}
}
