/*
 * Confirmation popup for leaving the game, also reused as the revive prompt when its tag is
 * ui_popup_game_revive, in which case the text is filled in with the player's cash. When
 * waitingMode is set, no OK/Cancel buttons are configured and the back key does not cancel.
 */
using UnityEngine;

public class UIPopupExitGameConfirm : UIPopupCommon
{
    public UILabel labelCardNormal;
    public UILabel labelCardSpecial;

	public bool waitingMode;

	protected override void OnAwake()
	{
		base.OnAwake();

		// This is checked only during OnAwake, so changing waitingMode afterwards does not add or
		// remove the buttons.
		if(waitingMode == false)
		{
			SetButtonType(UIPopupButtonType.OkCancel);
		}
	}

	protected override void OnStart()
	{
		if(this.PopupTag == "ui_popup_game_revive")
		{
			var ui_text = this.gameObject.FindComponentInChildren<UILabel>("ui_text");
			var revive_text = Singleton<DataManager>.Instance.GetGameText("text_game_continue_decision");
				
			if(string.IsNullOrEmpty(revive_text) == false)
			{
				// The game text is used as a format string with the cash amount as its first
				// argument. An empty or missing text leaves the label unchanged.
				revive_text = string.Format(revive_text, Singleton<AppManager>.Instance.userInfo.cash);
					
				ui_text.text = revive_text;
			}
		}
	}

	public override bool OnKeyBack()
	{
		if(waitingMode == false)
		{
			OnPopupCancel();
		}

		// Returns true in both modes, so the back key is always consumed here.
		return true;
	}

    public static UIPopupBase Push () {
        return UIPopupBase.Push("ui_popup_exit_game_confirm");
    }

    public void SetNormalCardCount(int count)
    {
        // A count of 3 shows as x3.
        this.labelCardNormal.text = string.Format("x{0}", count);
    }

    public void SetSpecialCardCount(int count)
    {
        this.labelCardSpecial.text = string.Format("x{0}", count);
    }
}
