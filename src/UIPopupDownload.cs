/*
 * Shows download progress with a looping frame animation and a rotating game tip. Callers drive
 * the progress property and SetDownloadCount. Tips come from AppManager at start and change every
 * 5 seconds or when the background is tapped. They are drawn from a queue that is refilled from
 * the full list and passed through SortRandom, so each tip is shown once per refill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupDownload : UIPopupBase
{
	private UIProgressBar ui_progress;
	private UILabel ui_download;
	private UILabel ui_count;
	private UILabel ui_gametip;
	
	private UITexture ui_ani_image;
	
	[SerializeField]
	private Texture[] ani_textures;
	private int ani_index = 0;
	
	[SerializeField]
	private List<ExportGameTip> gameTipList;
	[SerializeField]
	private List<ExportGameTip> gameTipRandom = new List<ExportGameTip>();
	
	/// <summary>
	/// Reads and writes the progress bar's value directly.
	/// </summary>
	public float progress
	{
		get
		{
			return ui_progress.value;
		}
		set
		{
			ui_progress.value = value;
		}
	}

	protected override void OnAwake()
	{
		Transform cachedTransform = transform;

		ui_progress = cachedTransform.FindChild("ui_progress").GetComponent<UIProgressBar>();
		ui_download = cachedTransform.FindChild("ui_progress/ui_download").GetComponent<UILabel>();
		ui_count = cachedTransform.FindChild("ui_progress/ui_count").GetComponent<UILabel>();
		
		ui_ani_image = cachedTransform.FindChild("ui_progress/ui_ani_image").GetComponent<UITexture>();

		ui_gametip = cachedTransform.FindChild ("ui_gametip").GetComponent<UILabel>();
		
		progress = 0;
		ui_count.text = null;
	}

	protected override void OnStart()
	{
		onClickBackground = OnClickBackground;
		
		AppManager app_mgr = Singleton<AppManager>.Instance;
		gameTipList = app_mgr.GetSystemGameTipList();
		
		OnClickBackground();
	}

	public override bool OnKeyBack()
	{
		return true;
	}

	public void OnEnable()
	{
		StartCoroutine(AniImageCoroutine());
	}

	/// <summary>
	/// Shows the front tip of gameTipRandom and removes it, refilling the queue from gameTipList
	/// when it is empty; it does nothing when there are no tips. Restarting the wait coroutine
	/// means a tap also resets the 5 second interval.
	/// </summary>
	void OnClickBackground()
	{
		if (gameTipList == null ||
		    gameTipList.Count == 0)
			return;

		if (gameTipRandom.Count == 0)
		{
			gameTipRandom.AddRange(gameTipList);
			gameTipRandom.SortRandom();
		}
		
		ui_gametip.text = gameTipRandom[0].text;
		gameTipRandom.RemoveAt(0);
		
		if (gameTipRoutine != null)
		{
			StopCoroutine(gameTipRoutine);
		}
		
		gameTipRoutine = StartCoroutine(GameTipWaitCoroutine());
	}
	
	Coroutine gameTipRoutine;
	
	/// <summary>
	/// Keeps tips rotating: after 5 s it calls OnClickBackground, which starts a new wait.
	/// </summary>
	IEnumerator GameTipWaitCoroutine()
	{
		yield return new WaitForSeconds(5);
		
		OnClickBackground();
	}
	
	/// <summary>
	/// Cycles the label through "Download" followed by zero to three dots, one step every 0.3 s,
	/// without end.
	/// </summary>
	IEnumerator DownloadTextCoroutine()
	{
		int index = 0;
		while (true)
		{
			if (index == 1)
			{
				ui_download.text = "Download.";
			}
			else if (index == 2)
			{
				ui_download.text = "Download..";
			}
			else if (index == 3)
			{
				ui_download.text = "Download...";
			}
			else
			{
				ui_download.text = "Download";
			}
			
			
			index++;
			if (index > 3)
			{
				index = 0;
			}
			
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Shows one texture every 0.1 s and wraps to 0. Because ani_index is a field, a restart from
	/// OnEnable resumes at the frame where it stopped.
	/// </summary>
	IEnumerator AniImageCoroutine()
	{
		if (ani_textures != null)
		{
			while (true)
			{
				ui_ani_image.mainTexture = ani_textures[ani_index];
				
				if (++ani_index >= ani_textures.Length)
				{
					ani_index = 0;
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
	
	/// <summary>
	/// current is wrapped in NGUI colour markup; max is shown plain.
	/// </summary>
	public void SetDownloadCount(int current, int max)
	{
		ui_count.text = string.Format("[c][C5E802FF]{0}[-][/c] / {1}", current, max);
	}
}
