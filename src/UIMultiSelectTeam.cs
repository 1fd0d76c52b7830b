using System;
using UnityEngine;

/// <summary>
/// Multiplayer team selection: pages through the battle teams, opens the unit picker for a slot,
/// asks for the room password and goes on to the waiting room (making a room) or to the room list
/// (joining one). Team changes are saved to the server when the screen is left.
/// </summary>
public class UIMultiSelectTeam : UIGNBLayer
{
	private UITeamSet		ui_team_set;
	private UILabel			ui_teamNum;

	private DataManager		dataManager;

	public bool				IsModifyTeam { get; set; }
	/// <summary>
	/// The team index last synced with the server; it is compared with the current team to decide
	/// whether a save is needed.
	/// </summary>
	public int				LastTeamIndex { get; set; }
	public float			SavePosition { get; set; }

	private void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		LastTeamIndex = dataManager.currentBattleTeam;

		Transform tf = transform;
		ui_team_set = NGUITools.AddChild(tf.FindChild("ui_team").gameObject, ResourceHelper.LoadPrefab(UITeamSet.PrefabPath)).GetComponent<UITeamSet>();
		ui_team_set.onClickUnit = OnClickTeamUnit;
		ui_teamNum = tf.FindChild("ui_teamNum").GetComponent<UILabel>();

		FGEventListener.Get(tf.FindChild("btn_start").gameObject).onClick = OnClickButtonStart;
		FGEventListener.Get(tf.FindChild("btn_left").gameObject).onClick = OnClickButtonLeft;
		FGEventListener.Get(tf.FindChild("btn_right").gameObject).onClick = OnClickButtonRight;
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_team_select", GNBTitleType.SubTitle);
		ShowTeam();
	}

	/// <summary>
	/// Saves only when the selected team or its members changed; onComplete gets false when the
	/// save fails.
	/// </summary>
	public override void OnGNBLayerChange(Action<bool> onComplete)
	{
		if (LastTeamIndex == dataManager.currentBattleTeam && !IsModifyTeam)
		{
			onComplete(true);
			return;
		}

		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiTeamSettingAll((result) =>
		{
			apiManager.ShowProgress = false;
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, (popupBase) => onComplete(false));
				return;
			}
			if (result.isSuccess)
			{
				IsModifyTeam = false;
				LastTeamIndex = dataManager.currentBattleTeam;
			}
			onComplete(result.isSuccess);
		}));
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		// Navigation waits for the save, so null stops an immediate layer change.
		OnGNBLayerChange((is_complete) =>
		{
			if (is_complete)
			{
				base.OnGNBLayerBack();
			}
		});
		return null;
	}

	private void ShowTeam()
	{
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		ui_teamNum.text = string.Format("{0} {1}", dataManager.GetGameText("team"), dataManager.currentBattleTeam + 1);
		for (int i = 0; i < 3; ++i)
		{
			ui_team_set.SetTeamUnit(i, team.GetUserCharacter(i));
		}
	}

	private void OnClickButtonLeft()
	{
		ChangeTeam(-1);
	}

	private void OnClickButtonRight()
	{
		ChangeTeam(1);
	}

	// Wraps around: left of the first team is the last one.
	private void ChangeTeam(int step)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		int count = dataManager.GetBattleTeamList().Length;
		dataManager.currentBattleTeam = (dataManager.currentBattleTeam + step + count) % count;
		ShowTeam();
	}

	private void OnClickTeamUnit(UITeamSet teamSet, int team_index)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		UIUnitListTeamSet gnbLayer = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_TeamUnitSelect) as UIUnitListTeamSet;
		gnbLayer.SelectTeamPosition = team_index;
		// Passes on the sync state so the picker can hand it back with the pending changes.
		gnbLayer.LastTeamIndex = LastTeamIndex;
		gnbLayer.IsModifyTeam = IsModifyTeam;
		gnbLayer.SavePosition = SavePosition;
	}

	private void OnClickButtonStart()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// A room player brings the leader and the first unit, so both must be set.
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		for (int i = 0; i < 2; ++i)
		{
			UserCharacter character = team.GetUserCharacter(i);
			if (character == null || character.char_id == 0)
			{
				return;
			}
		}

		OnGNBLayerChange((is_complete) =>
		{
			if (is_complete)
			{
				ShowPasswordPopup();
			}
		});
	}

	/// <summary>
	/// The password makes the room (host) or picks which rooms are listed (guest).
	/// </summary>
	private void ShowPasswordPopup()
	{
		UIPopupPasswordSetting popup = (UIPopupPasswordSetting)UIPopupBase.Push("ui_popup_password_setting");
		popup.SetPasswordNumber(dataManager.multiRoomSetting.password_value);
		popup.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			if (popupBase.popupParam.msg != UIPopupMsg.Ok)
			{
				return;
			}
			dataManager.multiRoomSetting.password_used = true;
			dataManager.multiRoomSetting.password_value = (string)popupBase.popupParam.obj;
			if (dataManager.SelectedPlayMode == GamePlayMode.MultiMode)
			{
				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_RoomWaiting);
			}
			else
			{
				UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_RoomList);
			}
		};
	}
}
