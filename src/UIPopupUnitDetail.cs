/*
 * Builds a detail popup for one UserCharacter: stats, skills, team, luck icon, an aura around the
 * portrait, an animated SD model and, in the friend layout, friend info and rewards. myType picks
 * which buttons OnAwake wires and which parts ApplyData fills. OnAwake caches the child
 * transforms, so it must run before userCharacter is set, because the setter calls ApplyData at
 * once. The lock toggle only changes the local is_unit_lock and sprite. OnClickClose (also reached
 * through OnKeyBack) sends the lock to the server, and only when it differs from UserUnit.ishold.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupUnitDetail : UIPopupBase
{
	/// <summary>
	/// TypeDefault is the full view with lock, SD model and zoom. TypeSmall has select and close
	/// buttons. TypeFriend has favorites, back and a delete-friend button placed on btn_close.
	/// </summary>
	public enum PopupDetailType
	{
		TypeDefault,
		TypeSmall,
		TypeFriend
	}
	
	/// <summary>
	/// Read in OnAwake to choose the button wiring, so it has to be set before Awake, for example
	/// serialized on the prefab.
	/// </summary>
	public PopupDetailType myType;
	
	Transform transRoot;
	Transform transContent;
	Transform transSDUnitRoot;
	Transform transSDUnitObject;
	GameObject effectAaura;
	
	/// <summary>
	/// Stays null until the async SD asset has been set up, and OnClickSDUnit ignores clicks while
	/// it is null.
	/// </summary>
	[SerializeField] Animator animatorSDUnit;
	/// <summary>
	/// Cleared while the Victory animation plays and set again by PlaySDUnitAnimator, so taps
	/// during playback are dropped.
	/// </summary>
	bool is_sdunit_idle = true;
	/// <summary>
	/// Pending lock state shown on the lock button; on close it is compared with UserUnit.ishold to
	/// decide whether ApiUnitHold is sent.
	/// </summary>
	bool is_unit_lock;

	UIUnitSlot ui_unit_slot;
	UISprite ui_unlock;
	
	[SerializeField] UserCharacter userCharacterData;
	
	UIMainStatGage statGage;
	
	static PopupMessage bec;
	
	/// <summary>
	/// Each assignment runs the full ApplyData, which rebuilds the aura effect and SD model and
	/// restarts the luck shine.
	/// </summary>
	public UserCharacter userCharacter
	{
		get {
			return userCharacterData;
		}
		set {
			userCharacterData = value;
			ApplyData();
		}
	}
	
	/// <summary>
	/// Write-only; it has an effect only when the character's job is not None, and ui_unlock is
	/// assigned only in the TypeDefault branch of OnAwake.
	/// </summary>
	[SerializeField]
	public bool ShowBtnLock
	{
		set {
			if ( userCharacterData.job != CharacterJob.None )
				ui_unlock.gameObject.SetActive( value );
		}
	}
	
	protected override void OnAwake()
	{

		this.transRoot = transform;
		this.transContent = this.transRoot.FindChild( "ui_content" );
		this.transSDUnitRoot = this.transRoot.FindChild( "ui_sd_unit" );
		this.transSDUnitObject = this.transRoot.FindChild( "ui_sd_unit/sd_unit" );
		
		// The unit slot is created under ui_stats; SetUnitAttackType and SetUnitOverLevel later
		// read the character back from this slot.
		ui_unit_slot = UIUnitSlot.AddUnitSlot( this.transContent.FindChild( "ui_stats" ) );
		ui_unit_slot.transform.localPosition = new Vector3( -220, -75 );

		this.statGage = this.transContent.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

		if ( this.myType == PopupDetailType.TypeSmall ) {	
			UIEventListener.Get( this.transRoot.FindChild("btn_select").gameObject ).onClick = this.OnClickSelect;
			UIEventListener.Get( this.transRoot.FindChild("btn_close").gameObject ).onClick = this.OnClickClose;
		} else if ( this.myType == PopupDetailType.TypeFriend ) {
			UIEventListener.Get( this.transRoot.FindChild("btn_select").gameObject ).onClick = this.MyFavorites;
			UIEventListener.Get( this.transRoot.FindChild("btn_back").gameObject ).onClick = this.OnClickClose;
			UIEventListener.Get( this.transRoot.FindChild("btn_close").gameObject ).onClick = this.DeleteFriend;
		} else {
			// Lock Btn
			ui_unlock = this.transRoot.FindChild( "btn_lock" ).GetComponent<UISprite>();
			UIEventListener.Get( ui_unlock.gameObject ).onClick = this.OnClickUnLock;
            // Hidden by default; callers reveal it through ShowBtnLock.
            ui_unlock.gameObject.SetActive(false);
			
			// SDUnit
			UIEventListener.Get( this.transSDUnitRoot.FindChild("ui_ground").gameObject ).onClick = this.OnClickSDUnit;
			
			// Zoom
			UIEventListener.Get( this.transRoot.FindChild("btn_zoom").gameObject ).onClick = this.OnClickZoom;

			// Close
			UIEventListener.Get( this.transRoot.FindChild("btn_close").gameObject ).onClick = this.OnClickClose;
		}
	}
	
	protected override void OnStart()
	{
	}
	
	/// <summary>
	/// Acts only for TypeSmall. None hides both buttons, Ok shows only close, centred at x 0, and
	/// any other type shows both, with select at x 110 and close at x -110.
	/// </summary>
	public override void SetButtonType( UIPopupButtonType type )
	{
		if ( this.myType != PopupDetailType.TypeSmall )
			return;
		
		Transform select_trans = this.transRoot.FindChild("btn_select");
		Transform close_trans = this.transRoot.FindChild("btn_close");
		 
		if ( type == UIPopupButtonType.None ) {
			select_trans.gameObject.SetActive( false );
			close_trans.gameObject.SetActive( false );
		} else if ( type == UIPopupButtonType.Ok ) {
			select_trans.gameObject.SetActive( false );
			close_trans.gameObject.SetActive( true );
			close_trans.localPosition = new Vector3( 0.0f, -265.0f );
		} else {
			select_trans.gameObject.SetActive( true );
			close_trans.gameObject.SetActive( true );
			select_trans.localPosition = new Vector3( 110.0f, -265.0f );
			close_trans.localPosition = new Vector3( -110.0f, -265.0f );
		}
	}

	/// <summary>
	/// Pushes the character into the slot and stat gauge first, then fills the labels and icons,
	/// with the layout-specific parts chosen by myType.
	/// </summary>
	void ApplyData()
	{
		DataManager dm = Singleton<DataManager>.Instance;
		
		ui_unit_slot.SetUserCharacter( userCharacterData, true );

		// Boost characters get their gauge from the boost stat data looked up by char_id; all
		// others feed the character itself to the gauge.
		if ( userCharacter.char_type == CharacterType.Boost ) {
			ExBoostStatData boostStatData = Singleton<DataManager>.Instance.GetBoostStatDataByCharacterId( userCharacter.char_id );
			this.statGage.SetBoostUnitShowAddValue( userCharacter, boostStatData );
		} else {
			this.statGage.SetUserCharacter( userCharacterData, true );
		}
		this.statGage.IsVisibleGageMax = true;

		if ( userCharacterData != null ) {
			
			dm.ReadNewUnitData( userCharacter.uid );
			
			if ( this.myType == PopupDetailType.TypeDefault ) {
				// Without a UserUnit the lock state is not seeded here, so is_unit_lock keeps its
				// earlier value.
				if ( userCharacterData.UserUnit != null )
					SetUnitLock( userCharacterData.UserUnit.ishold );
				
				SetUnitName( userCharacterData.name );
				SetUnitImage();
				SetSDUnit();
			}
			
			SetJobName( userCharacterData.job );
			
			ExTeamData team_data = dm.GetTeamDataById( userCharacterData.Origin.teamId );
			if ( team_data != null ) {
				SetTeamName( team_data.name );
				// Team ids 99 and 98 get no emblem, and the icon texture is cleared instead.
				if ( team_data.id != 99 && team_data.id != 98 )
					SetTeamIcon( team_data.id );
				else 
					this.transContent.FindChild("ui_team/team_icon").GetComponent<UITexture>().mainTexture = null;
			} else { // no team data
				// With no team data, the team caption switches to the text_unit_desc key and the
				// name label shows Origin.info. In TypeSmall, SetTeamName shows the character name
				// either way.
				UILocaleText lang_text = this.transContent.FindChild("ui_team/text").GetComponent<UILocaleText>();
				lang_text.findKey = "text_unit_desc";
				lang_text.ApplyLableValue();
				SetTeamName( userCharacterData.Origin.info );
				
			}
			
			SetUnitOverLevel( userCharacterData.level_upgrade );
			SetUnitAttackType( userCharacterData.attackType );
			SetUnitMaxLevel( userCharacterData.GetCurrentMaxLevel() );
		}
		
		if ( this.myType == PopupDetailType.TypeDefault ) {
			SetUnitLuckyIcon();
			SetUnitIndex();
			SetCVName();
		}
		
		SetUnitAbilitySkill();
		SetUnitActiveSkill();
		SetUnitUltimateSkill();
		
		if (myType == PopupDetailType.TypeFriend) {
			
			// name, id
			UILabel labelId = this.transRoot.FindChild("ui_top/id").GetComponent<UILabel>();
			// N0 adds digit grouping with no decimals, e.g. 1234567 becomes "1,234,567" under an
			// English culture.
			labelId.text = String.Format("{0:N0}", userCharacterData.UserUnit.user_oid);
			ApiUserFriend userFriend = dm.GetUserFriend(userCharacterData.UserUnit.user_oid);
			labelId = this.transRoot.FindChild("ui_top/name").GetComponent<UILabel>();
			labelId.text = userFriend.nickname;
			
			UILabel btnText = this.transRoot.transform.FindChild("btn_select/Label").GetComponent<UILabel>();
            
            // The button label reflects the friend's current MyFavorites flag, offering cancel
            // when it is set.
            if (dm.GetNewFriendData(ui_unit_slot.userCharacter.UserUnit.user_oid).MyFavorites)
            {
                btnText.text = dm.GetGameText("my_favorites_cancel");
            }
            else
            {
                btnText.text = dm.GetGameText("my_favorites");
            }
			
			UIProgressBar friendpointBar = this.transRoot.FindChild("ui_bottom/friendpoint").GetComponent<UIProgressBar>();
			// rspoint is divided by 100 to reach the bar's 0 to 1 range, e.g. 45 gives 0.45.
			friendpointBar.value = userFriend.rspoint / 100.0f;
			
			UISprite rewardIcon = this.transRoot.FindChild("ui_bottom/reward").GetComponent< UISprite >();
			UILabel rewardCount = rewardIcon.transform.FindChild("count").GetComponent<UILabel>();

			// The four currency types share one pattern with different sprites. Any other id is
			// treated as a character id: the icon is hidden, a half-scale unit slot built from
			// that export character is shown in its place, and the count is blanked.
			switch ( (RewardType)userFriend.rspoint_reward_oid ) {
  				case RewardType.CRYSTAL:
					rewardIcon.spriteName = "icon_crystal";
					rewardIcon.MakePixelPerfect();
					rewardCount.text = string.Format( "x{0}", userFriend.rspoint_reward_value );
					break;
				case RewardType.GOLD:
					rewardIcon.spriteName = "icon_gold_l";
					rewardIcon.MakePixelPerfect();
					rewardCount.text = string.Format( "x{0}", userFriend.rspoint_reward_value );
					break;
				case RewardType.FRIENDPOINT:
					rewardIcon.spriteName = "icon_f-point";
					rewardIcon.MakePixelPerfect();
					rewardCount.text = string.Format( "x{0}", userFriend.rspoint_reward_value );
					break;
				case RewardType.AP:
					rewardIcon.spriteName = "icon_ap";
					rewardIcon.MakePixelPerfect();
					rewardCount.text = string.Format( "x{0}", userFriend.rspoint_reward_value );
					break;
				default:
					rewardIcon.enabled = false;
					ExCharacterData character = dm.GetExportCharacter( userFriend.rspoint_reward_oid );
					UIUnitSlot friend_rspoint_slot = UIUnitSlot.AddUnitSlot( rewardIcon.transform );
					friend_rspoint_slot.transform.localPosition = Vector3.zero;
					friend_rspoint_slot.transform.localScale = new Vector3( 0.5f, 0.5f );
					friend_rspoint_slot.infoType = UIUnitSlot.InfoType.None;
					friend_rspoint_slot.SetUserCharacter( new UserCharacter( character ), true );
					rewardCount.text = string.Empty;
				break;
			}
		}
	}
	
	void OnClickSDUnit( GameObject go )
	{
		// Both the loaded animator and the idle flag are required, so a second tap cannot restart
		// the animation mid-play.
		if ( animatorSDUnit != null && is_sdunit_idle) {
			is_sdunit_idle = false;
			StartCoroutine(PlaySDUnitAnimator("Victory"));
			if (userCharacter != null && userCharacter.soundData != null) {
				string soundKey = userCharacter.soundData.GetRandomBaseSound();
				Singleton<FGSoundManager>.Instance.PlayOneChanel(soundKey, 1.0f);
			}
		}
	}
	
	/// <summary>
	/// Waits one frame so the animator has entered the new state before layer 0's length is read.
	/// It then holds for the clip length plus 3 s (a 1.5 s clip clears the bool after 4.5 s) and
	/// reopens the model for taps.
	/// </summary>
	IEnumerator PlaySDUnitAnimator(string condition)
	{
		animatorSDUnit.SetBool(condition, true);

		yield return null;
		AnimatorStateInfo animationState = animatorSDUnit.GetCurrentAnimatorStateInfo(0);

		yield return new WaitForSeconds(animationState.length + 3f);
		animatorSDUnit.SetBool(condition, false);
		is_sdunit_idle = true;

	}
	
	void OnClickOk()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		this.OnPopupOk();
	}
	
	/// <summary>
	/// TypeSmall and TypeFriend close at once. In TypeDefault the popup also closes at once when
	/// there is no character, no UserUnit, or the lock is unchanged; otherwise the new lock is sent
	/// first.
	/// </summary>
	void OnClickClose( GameObject go )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		if ( this.myType == PopupDetailType.TypeSmall ) {
			this.OnPopupCancel();
			return;
		}
		
		if (this.myType == PopupDetailType.TypeFriend) {
			this.OnPopupCancel();
			return;
		}
		
		if ( userCharacter == null ) {
			this.OnPopupCancel();
			return;
		}
		
		if ( userCharacter.UserUnit == null || userCharacter.UserUnit.ishold == is_unit_lock ) {
			this.OnPopupCancel();
			return;
		}
		
		ApiManager api_manager = Singleton<ApiManager>.Instance;
		api_manager.ShowProgress = true;
		
		// The popup closes only on success. An API error shows the error popup and leaves this
		// popup open with the progress indicator hidden.
		StartCoroutine( api_manager.ApiUnitHold( this.is_unit_lock, this.userCharacter.uid, new VoidHttpResult( (ApiHttpResult result) => {
			
			api_manager.ShowProgress = false;
			
			if ( result.isApiError ) {
				api_manager.ShowApiErrorPopup( (FGHttpResult)result, new PopupMessage( ( UIPopupBase popupBase ) => {
					
				}));
				return;
			}
			
			this.OnPopupCancel();
			
		})));
	}
	
	/// <summary>
	/// The back key takes the same path as the close button, including the lock sync, and returns
	/// true.
	/// </summary>
	public override bool OnKeyBack()
	{
		this.OnClickClose( null );
		return true;
	}
	
	void OnClickSelect( GameObject go )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}

	void OnClickUnLock( GameObject go )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// The lock can only be toggled for units whose user_oid matches the logged-in user; the
		// change stays local until close.
		if ( this.ui_unit_slot.userCharacter.UserUnit != null && this.ui_unit_slot.userCharacter.UserUnit.user_oid == (long)Singleton<AppManager>.Instance.userInfo.user_oid ) {
			SetUnitLock( !is_unit_lock );
		}
	}
	
	void OnClickZoom( GameObject go )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// The illustration popup gets a black, fully opaque background, and its own message
		// handler pops it.
		UIPopupUnitIllust popup = (UIPopupUnitIllust)UIPopupBase.Push( "ui_popup_unit_illust" );
		popup.userCharacter = this.userCharacter;
		popup.BGAlpha = 1.0f;
		popup.BGColor = Color.black;
		popup.onPopupMessage = new PopupMessage( ( UIPopupBase popupBase ) => {
			UIPopupBase.Pop( popup );
		});
	}
	
	/// <summary>
	/// Updates only the local flag and button sprite; the server is updated in OnClickClose.
	/// </summary>
	void SetUnitLock( bool unit_lock )
	{
		this.is_unit_lock = unit_lock;
		if ( is_unit_lock ) {
			this.ui_unlock.spriteName = "btn_lock_on";
		} else {
			this.ui_unlock.spriteName = "btn_lock";
		}
	}
	
	void SetUnitImage()
	{		
		UIWidget bg_image = this.transContent.FindChild( "bg_image" ).GetComponent<UIWidget>();
		UITexture unit_image = transContent.FindChild("unit_image").GetComponent<UITexture>();

		unit_image.mainTexture = ResourceHelper.LoadCharacterImage( userCharacterData.resImage );

		// Tapping the portrait also opens the zoomed illustration.
		UIEventListener.Get( unit_image.gameObject ).onClick = this.OnClickZoom;
		
		//effet setting
		Transform effect_parent = unit_image.transform;				
		// Existing children of the portrait are destroyed first, so reapplying data does not stack
		// auras.
		FGUtil.DestroyChild( effect_parent );
		// The aura prefab is chosen from the character's property and grade.
		string effects_path = SpriteNameHelper.GetUnitAuraEffectName( userCharacterData.property, userCharacterData.grade);
		effectAaura = NGUITools.AddChild( unit_image.gameObject, ResourceHelper.LoadPrefab( effects_path ) );
		if( effectAaura != null )
		{
			UIWidgetRenderQ[] uiWidgets_arr = effectAaura.GetComponentsInChildren<UIWidgetRenderQ>();
			
			if( uiWidgets_arr != null )
			{
				for( int i = 0; i < uiWidgets_arr.Length; i++ )
				{
					uiWidgets_arr[i].targetWidget = unit_image;	
					
					// Each UIWidgetRenderQ is tied to the portrait and set to Back, so the aura
					// draws relative to the portrait widget.
					uiWidgets_arr[i].type = UIWidgetRenderQ.Type.Back;
				}
			}

			// Renderer orders are offset by the enclosing panel's sortingOrder, e.g. panel 10 and
			// renderer order 2 give 12, which keeps the particles in step with the panel's
			// layering.
			int base_sortingOrder = 0;
			UIPanel parent_panel = unit_image.GetComponentInParent<UIPanel>();
			if ( parent_panel != null ) {
				base_sortingOrder = parent_panel.sortingOrder;
			}

			Renderer[] renders = effectAaura.GetComponentsInChildren<Renderer>( true );
			for ( int i=0; i<renders.Length; i++ ) {
				renders[i].sortingLayerID = 0;
				renders[i].sortingOrder += base_sortingOrder;
			}
		}
	}

	void SetSDUnit()
	{
		// Clear
		this.animatorSDUnit = null;
		// Walks backwards while destroying old SD children; Destroy takes effect at the end of the
		// frame.
		for ( int i=this.transSDUnitObject.childCount - 1; i >= 0; i-- )
			GameObject.Destroy( this.transSDUnitObject.GetChild(i).gameObject );
		
		// Setup
		if (this.userCharacter.job == CharacterJob.None) {
			this.transSDUnitRoot.gameObject.SetActive(false);
		} else {
			this.transSDUnitRoot.gameObject.SetActive(true);
			// The asset loads asynchronously, and the callback starts SDUnitAssetSetting to place
			// it.
			ResourceHelper.LoadCharacterUnitAsync( userCharacter.resCharacter, (loadAsset) => 
                {
                    StartCoroutine(SDUnitAssetSetting(loadAsset));
                } 
            );
        }
	}
    /// <summary>
    /// Instantiates the model under the anchor with a reset local transform, aligns its bottom
    /// child to the anchor and enables the Front pose.
    /// </summary>
    IEnumerator SDUnitAssetSetting(GameObject loadAsset)
    {
        if (loadAsset != null)
        {
            GameObject go = (GameObject)GameObject.Instantiate(loadAsset);
			go.name = "sd_unit";
			
			Transform trans_sd = go.transform;
			trans_sd.parent = this.transSDUnitObject;
			trans_sd.localPosition = Vector3.zero;
			trans_sd.localRotation = Quaternion.identity;
			trans_sd.localScale = Vector3.one;
			
			// Moves the model so that its "bottom" child lands on the anchor. For example, with
			// the anchor at y 0 and bottom at y 0.5, pos is -0.5 and the model moves to y -0.5,
			// which puts bottom at y 0. This relies on the model sitting at the anchor just
			// before.
			Vector3 pos = this.transSDUnitObject.position - trans_sd.FindChild("bottom").position;
			trans_sd.position = this.transSDUnitObject.position + pos;
			
			animatorSDUnit = go.GetComponent<Animator>();
			animatorSDUnit.SetBool("Front", true);

			int base_sortingOrder = 0;
			UIPanel parent_panel = this.transSDUnitObject.GetComponentInParent<UIPanel>();
			if ( parent_panel != null ) {
				base_sortingOrder = parent_panel.sortingOrder;
			}
			// SpriteRenderers are offset by the parent panel's order, in the same way as the aura.
			SpriteRenderer[] sprRenders = go.GetComponentsInChildren<SpriteRenderer>( true );
			for ( int i=0; i<sprRenders.Length; i++ ) {
				sprRenders[i].sortingLayerID = 0;
				sprRenders[i].sortingOrder += base_sortingOrder;
			}
        }
        yield return null;
    }

	void SetUnitName( string unitName )
	{
		UILabel label = this.transContent.FindChild( "unit_name" ).GetComponent<UILabel>();
		label.text = unitName;
	}
	
	/// <summary>
	/// The locale key is "text_" plus the enum name in lower case (a member named Abc gives
	/// "text_abc"), and the label is hidden when the value is 0.
	/// </summary>
	void SetJobName( CharacterJob _job )
	{
        int _jobType = (int)_job;

		UILocaleText lang_text = this.transContent.FindChild("job_name").GetComponent<UILocaleText>();
		string key = "text_" + _job.ToString().ToLower();

		if ( _jobType == 0 ) {
			lang_text.gameObject.SetActive( false );
		} else {
            lang_text.gameObject.SetActive(true);
			lang_text.findKey = key;
			lang_text.ApplyLableValue();
		}
	}

	void SetTeamName( string teamName )
	{
		UILabel label = this.transContent.FindChild("ui_team/team_name").GetComponent<UILabel>();
		
		if ( this.myType == PopupDetailType.TypeSmall ) {
			label.text = this.userCharacterData.name;
		} else {
			label.text = teamName;
		}
	}
	
	void SetTeamIcon( int teamId )
	{
		UITexture teamIcon = this.transContent.FindChild("ui_team/team_icon").GetComponent<UITexture>();

		// Four-digit zero padding, e.g. team 7 loads "emblem_0007".
		teamIcon.mainTexture = ResourceHelper.LoadEmblemImage( string.Format( "emblem_{0:0000}", teamId ) );
	}
	
	void SetUnitMaxLevel( int maxLevel )
	{
		// Only Normal characters show a max level; for other types the label is hidden.
		if ( this.userCharacter.char_type == CharacterType.Normal ) {
			UILabel label_max_level = this.transContent.FindChild("ui_stats/ui_max_level").GetComponent<UILabel>();
			
			label_max_level.text = maxLevel.ToString();
		} else {
			this.transContent.FindChild("ui_stats/ui_max_level").gameObject.SetActive( false );
		}
	}
	
	void SetUnitAttackType( AttackType attackType )
	{
		UISprite attack_type_icon = this.transContent.FindChild("ui_stats/ui_atk_type").GetComponent<UISprite>();
		attack_type_icon.spriteName = this.ui_unit_slot.userCharacter.GetAttackTypeImgName();
	}
	
	/// <summary>
	/// Star i is lit when i is below level_upgrade. An unlit star is hidden when i exceeds grade
	/// minus 2, and is otherwise shown empty. E.g. grade value 4, level_upgrade 1 and five stars
	/// give one lit, two empty and two hidden.
	/// </summary>
	void SetUnitOverLevel( int level_upgrade )
	{
		UISprite[] over_level_star = this.transContent.FindChild("ui_stats/ui_over_level").GetComponentsInChildren<UISprite>();
		for ( int i=0; i<over_level_star.Length; i++ ) {
			
			if ( i < level_upgrade ) {
				over_level_star[i].spriteName = "star_on";
				over_level_star[i].MakePixelPerfect();
			} else if((int)this.ui_unit_slot.userCharacter.grade-2 < i)
			{
				over_level_star[i].gameObject.SetActive(false);
			}
			else {
				over_level_star[i].spriteName = "star_default";
				over_level_star[i].MakePixelPerfect();
			}
		}
	}
	
	/// <summary>
	/// Picks a sprite by luck_point: up to 30 gives 01, below 50 gives 02, below 70 gives 03, below
	/// 100 gives 04, and 100 or more gives 05. The icon starts hidden and is revealed together with
	/// the shine effects.
	/// </summary>
	void SetUnitLuckyIcon()
	{
		UISprite luckyIcon = this.transRoot.FindChild("luckyIcon").GetComponent<UISprite>();
		luckyIcon.enabled = false;
		
		if ( this.userCharacterData.char_type == CharacterType.Normal ) {
		
			if ( userCharacter.luck_point <= 30 ) {
				luckyIcon.spriteName = "icon_luckypoint_01";
			} else if ( userCharacter.luck_point < 50 ) {
				luckyIcon.spriteName = "icon_luckypoint_02";
			} else if ( userCharacter.luck_point < 70 ) {
				luckyIcon.spriteName = "icon_luckypoint_03";
			} else if ( userCharacter.luck_point < 100 ) {
				luckyIcon.spriteName = "icon_luckypoint_04";
			} else {
				luckyIcon.spriteName = "icon_luckypoint_05";
			}
			luckyIcon.MakePixelPerfect();
			
			GameObject shineEffLabel, shineEffIcon;
			
			// Exactly 100 swaps the icon shine for the gold variant; the label shine is the same
			// in both cases.
			if ( userCharacter.luck_point == 100 ) {
				shineEffLabel = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine02") );
				shineEffIcon = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_gold_shine") );
			} else {
				shineEffLabel = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine02") );
				shineEffIcon = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab("UI/ef_luckypoint_shine") );
			}
			shineEffLabel.SetActive( false );
			// The label shine is placed on the slot's ui_luck element, then shifted 15 local units
			// left.
			shineEffLabel.transform.position = this.ui_unit_slot.transform.FindChild("ui_slot_frame/ui_luck").position;
			shineEffLabel.transform.localPosition += new Vector3( -15.0f, 0.0f, 0.0f );
			shineEffIcon.SetActive( false );
			shineEffIcon.transform.localPosition = luckyIcon.transform.localPosition;
			
			
			// After 0.3 s the icon and both shines appear; 1 s later the shines are destroyed. The
			// null checks keep the callback off objects destroyed in the meantime.
			Sequence sequence = new Sequence();
			sequence.AppendInterval( 0.3f );
			sequence.AppendCallback(() => {
				
				if ( luckyIcon != null )
					luckyIcon.enabled = true;
				
				if ( shineEffLabel != null )
					shineEffLabel.SetActive( true );
				
				if ( shineEffIcon != null )
					shineEffIcon.SetActive( true );
				
			});
			sequence.AppendInterval( 1.0f );
			sequence.AppendCallback(() => {
				GameObject.Destroy( shineEffIcon );
				GameObject.Destroy( shineEffLabel );
			});	
			sequence.Play();
		}
	}
	
	void SetUnitIndex()
	{
		UILabel scoreLabel = this.transRoot.FindChild("number").GetComponent<UILabel>();
		scoreLabel.text = userCharacter.index.ToString();		
	}
	
	void SetCVName()
	{
		UILabel cvLabel = this.transRoot.FindChild("cv_name").GetComponent<UILabel>();
		
		// Both a null value and the literal text "null" hide the voice label.
		if( userCharacter.cv_name == "null" || userCharacter.cv_name == null )
		{
			cvLabel.gameObject.SetActive( false );
		}
		else
		{
			cvLabel.text = userCharacter.cv_name;	
		}
	}
	
	void SetUnitAbilitySkill()
	{
		UILabel skill_name, skill_desc;
		
		int ability_id;
		// Covers ui_ability1 to ui_ability3, whose description child is named skill_des. An id of
		// 0 or missing export data shows "---".
		for ( int i=1; i<4; i++ ) {	
			skill_name = this.transContent.FindChild("ui_ability" + i + "/skill_name").GetComponent<UILabel>();
			skill_desc = this.transContent.FindChild("ui_ability" + i + "/skill_des").GetComponent<UILabel>();

			ability_id = 0;

			switch ( i ) {
			case 1:
				ability_id = userCharacter.skillAbility1;
				break;
			case 2:
				ability_id = userCharacter.skillAbility2;
				break;
			case 3:
				ability_id = userCharacter.skillAbility3;
				break;
			}
			
			if ( ability_id != 0 ) {
				
				ExportSkillData export_skill_data = Singleton<DataManager>.Instance.GetExportAbilitySkill( ability_id );
				if ( export_skill_data != null ) {
					skill_name.text = export_skill_data.SkillName;
					skill_desc.text = export_skill_data.SkillDescription;
				} else {
					skill_name.text = "---";
					skill_desc.text = "---";
				}
			} else {
				skill_name.text = "---";
				skill_desc.text = "---";
			}
		}
	}
	
	void SetUnitActiveSkill()
	{
		UILabel skill_name = this.transContent.FindChild("ui_active/skill_name").GetComponent<UILabel>();
		UILabel skill_desc = this.transContent.FindChild("ui_active/skill_desc").GetComponent<UILabel>();
		
		// An id of 0 means no active skill and shows "---".
		if ( userCharacter.skillActive != 0 ) {
			ExActiveSkill export_skill_data = Singleton<DataManager>.Instance.GetExportActiveSkill( userCharacter.skillActive );
			skill_name.text = export_skill_data.SkillName;
			skill_desc.text = export_skill_data.SkillDescription;
		} else {
			skill_name.text = "---";
			skill_desc.text = "---";
		}
	}

	void SetUnitUltimateSkill()
	{
		UILabel skill_name = this.transContent.FindChild("ui_ultimate/skill_name").GetComponent<UILabel>();
		UILabel skill_lv = this.transContent.FindChild("ui_ultimate/text_lv").GetComponent<UILabel>();
		UILabel skill_Level = this.transContent.FindChild("ui_ultimate/level").GetComponent<UILabel>();
		UILabel skill_desc = this.transContent.FindChild("ui_ultimate/skill_desc").GetComponent<UILabel>();
		UISprite skill_icon = this.transContent.FindChild("ui_ultimate/skill_icon").GetComponent<UISprite>();

		ExUltimateSkill skillInfo = userCharacter.UltimateSkillData;
		// Without ultimate skill data the icon is cleared and the level caption and value are
		// hidden.
		if ( skillInfo != null ) {
			skill_name.text = skillInfo.SkillName;
			skill_Level.text = skillInfo.Level.ToString();
			skill_desc.text = skillInfo.SkillDescription;
			skill_icon.spriteName = skillInfo.SkillInfo.IconName;
		} else {
			skill_icon.spriteName = string.Empty;
			skill_name.text = "---";
			skill_desc.text = "---";
			skill_lv.enabled = false;
			skill_Level.enabled = false;
		}
	}
	
	void SetUnitDoubleClosingSkill()
	{
		
	}
	
	void DeleteFriend( GameObject go )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // Deletion is offered only when the friend list has more than one entry; otherwise an Ok
        // popup with text_friend_delete_enable is shown.
        if (Singleton<DataManager>.Instance.GetUserFriendList().Count > 1)
        {
            var p = UIPopupBase.Push("ui_popup_OkCancel");
            p.PopupTitleKey = "friend_delete";
            p.PopupTextKey = "text_friend_delete";
            p.onPopupMessage = (popupBase) =>
            {
                var msg = popupBase.popupParam.msg;
                if (msg == UIPopupMsg.Ok)
                {
                    var apimanager = Singleton<ApiManager>.Instance;
                    apimanager.ShowProgress = true;
                    // An HTTP status error returns silently with the progress indicator hidden, an
                    // API error shows the error popup, and success closes this popup through
                    // OnPopupOk.
                    StartCoroutine(apimanager.ApiSetFriendCancel(this.userCharacterData.UserUnit.user_oid, (result) =>
                    {
                        apimanager.ShowProgress = false;

                        if (result.isHttpStatusError)
                            return;

                        if (result.isApiError)
                        {
                            apimanager.ShowApiErrorPopup((FGHttpResult)result, null);
                            return;
                        }

                        if (result.isSuccess)
                        {
                            OnPopupOk();
                        }
                    }));
                }
                // The confirm popup is popped on any answer, while the request (if started)
                // continues in this popup's coroutine.
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            var p = UIPopupBase.Push("ui_popup_Ok");
            p.PopupTitleKey = "friend_delete";
            p.PopupTextKey = "text_friend_delete_enable";
            p.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
	}

	void MyFavorites( GameObject go ) 
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// Passes the friend's user_oid to FavoriteFriendData, then closes with Ok.
		Singleton<DataManager>.Instance.FavoriteFriendData( this.ui_unit_slot.userCharacter.UserUnit.user_oid );
		this.OnPopupOk();
	}
}
