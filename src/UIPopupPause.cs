/*
 * Pause popup that also shows the stage's rank score thresholds and which of them have been
 * reached. The back key confirms rather than cancels. OnClick counts clicks on the popup, and once
 * there are more than 50, each further click toggles the FPS counter between Normal and Disabled.
 */
using UnityEngine;

/// <summary>
/// ポーズ
/// </summary>
public class UIPopupPause : UIPopupBase
{
	public GameObject objectS;
	public GameObject objectA;
	public GameObject objectB;

	private int clickCount = 0;

	protected override void OnAwake()
	{
		clickCount = 0;
	}

	private void OnClick()
	{
		clickCount++;
		// Every click after the 50th toggles the mode again.
		if (clickCount > 50)
		{
			if (CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode != CodeStage.AdvancedFPSCounter.OperationMode.Normal)
			{
				CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Normal;
			}
			else
			{
				CodeStage.AdvancedFPSCounter.AFPSCounter.Instance.OperationMode = CodeStage.AdvancedFPSCounter.OperationMode.Disabled;
			}
		}
	}

	/// <summary>
	/// ポップアップ表示
	/// </summary>
	public static UIPopupBase Push()
	{
		string name = "ui_popup_pause";
		UIPopupBase popup = UIPopupBase.Push(name);
		return popup;
	}

	/// <summary>
	/// ok
	/// </summary>
	public override void OnPopupOk()
	{
		base.OnPopupOk();
	}

	public override void OnPopupCancel()
	{
		base.OnPopupCancel();
	}

	/// <summary>
	/// backキー
	/// </summary>
	public override bool OnKeyBack()
	{
		OnPopupOk();
		return true;
	}

	/// <summary>
	/// ゲームクリヤーのランク表示
	/// </summary>
	public void SetClearData(int sRank, StageRank rank)
	{
        // Thresholds step by 4 from S to B; e.g. sRank 10 shows 10, 14 and 18.
        objectS.FindComponentInChildren<UILocaleText>("Label").SetValue(sRank.ToString());
        objectA.FindComponentInChildren<UILocaleText>("Label").SetValue((sRank + 4).ToString());
        objectB.FindComponentInChildren<UILocaleText>("Label").SetValue((sRank + 8).ToString());

        // Relies on StageRank ordering: a rank at or above S also counts as clearing A and B.
        objectS.FindComponentInChildren<UIToggle>("ui_toggle_check").Set(rank >= StageRank.S);
        objectA.FindComponentInChildren<UIToggle>("ui_toggle_check").Set(rank >= StageRank.A);
        objectB.FindComponentInChildren<UIToggle>("ui_toggle_check").Set(rank >= StageRank.B);
	}
}
