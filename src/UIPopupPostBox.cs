/*
 * Shows one mailbox message in a popup and lets the player claim its attachment, lock or unlock
 * it, delete it, or close it. Setting PostBoxData runs ApplyData, which picks the buttons by read
 * state and fills the title, body and attachment view through SetAttachItem. The button handlers
 * share one pattern with ApiManager coroutines: turn the progress indicator on, turn it off first
 * thing in the callback, show an error popup on API errors, and report success to the base popup
 * through OnPopupOk or OnPopupCustom. PostBoxData must be assigned only after OnAwake has looked
 * up the child widgets.
 */
using UnityEngine;

public class UIPopupPostBox : UIPopupBase
{
	// UI.
	private	UISprite	ui_bg_box;
	private	UILabel		ui_msg_title;
	private	UILabel		ui_msg_desc;
	private	UISprite	ui_lock;
	private	GameObject	ui_item_group;
	private	UISprite	ui_icon;
	private	UILabel		ui_item_count;
	private	GameObject	btn_delete;
	private	GameObject	btn_lock;
	private	GameObject	btn_close;
	private	GameObject	btn_ok;

	// Instance.
	private DataManager					dataManager;
	/// <summary>
	/// The message on display; while it is null, ApplyData and the delete, lock and ok handlers
	/// return early.
	/// </summary>
	private ApiPostBoxData				postBoxData;


	// Property.
	public ApiPostBoxData PostBoxData
	{
		get { return postBoxData; }
		// Every assignment redraws the whole view, so assigning the same object again after its
		// flags change refreshes the buttons and labels.
		set { postBoxData = value; ApplyData(); }
	}
	
	// Override.
	protected override void OnAwake()
	{
		dataManager = Singleton<DataManager>.Instance;

		Transform transform = this.transform;
		// Each lookup assumes the named child exists in the prefab; a missing one makes
		// GetComponent throw here.
		ui_bg_box				= transform.FindChild( "ui_bg" ).GetComponent<UISprite>();
		ui_msg_title			= transform.FindChild( "ui_msg_title" ).GetComponent<UILabel>();
		ui_msg_desc				= transform.FindChild( "ui_msg_desc" ).GetComponent<UILabel>();
		ui_lock					= transform.FindChild( "ui_lock" ).GetComponent<UISprite>();
		ui_item_group			= transform.FindChild( "ui_item_group" ).gameObject;
		ui_icon					= transform.FindChild( "ui_item_group/ui_icon" ).GetComponent<UISprite>();
		// The count label is a direct child of the popup, not of ui_item_group, so hiding the
		// group does not hide it and SetAttachItem toggles it separately.
		ui_item_count			= transform.FindChild( "ui_item_count" ).GetComponent<UILabel>();
		btn_delete				= transform.FindChild( "btn_delete" ).gameObject;
		btn_lock				= transform.FindChild( "btn_lock" ).gameObject;
		btn_close				= transform.FindChild( "btn_close" ).gameObject;
		btn_ok					= transform.FindChild( "btn_ok" ).gameObject;

		FGEventListener.Get( btn_delete	).onClick = OnClickDelete;
		FGEventListener.Get( btn_lock	).onClick = OnClickLock;
		FGEventListener.Get( btn_close	).onClick = OnClickClose;
		FGEventListener.Get( btn_ok		).onClick = OnClickOk;

		btn_delete.transform.FindChild( "text" ).GetComponent<UILabel>().text = dataManager.GetGameText( "delete" );
		// This text is provisional; ApplyData rewrites it to the lock or unlock text according to
		// is_hold.
		btn_lock.transform.FindChild( "text" ).GetComponent<UILabel>().text = dataManager.GetGameText( "text_unlock" );
		btn_close.transform.FindChild( "text" ).GetComponent<UILabel>().text = dataManager.GetGameText( "btn_close" );
		btn_ok.transform.FindChild( "text" ).GetComponent<UILabel>().text = dataManager.GetGameText( "btn_confirm" );
	}

	/// <summary>
	/// Back behaves like the visible button: an unread message is claimed, a read one is closed,
	/// and the key is always reported as handled.
	/// </summary>
	public override bool OnKeyBack()
	{
		// 아직 보상을 받지 않았으면 수령처리.
		if( postBoxData != null && !postBoxData.is_read )
		{
			OnClickOk();
		}
		else
		{
			OnClickClose();
		}

		return true;
	}

	private void ApplyData()
	{
		if( postBoxData == null )
		{
			return;
		}

		// 미확인 인지 여부.
		bool is_read = postBoxData.is_read;
		// Unread messages show only the confirm button, which claims the attachment; read ones get
		// delete, lock and close instead.
		btn_delete.SetActive( is_read );
		btn_lock.SetActive( is_read );
		btn_close.SetActive( is_read );
		btn_ok.SetActive( !is_read );

		// 삭제 버튼 비활성화 표시.
		SetButtonEnabled( btn_delete, !postBoxData.is_hold );

		// 잠금 표시.
		if( postBoxData.is_hold )
		{
			// Held messages show the lock mark and offer unlocking, while the delete button above
			// is greyed out.
			this.ui_lock.gameObject.SetActive( true );
			btn_lock.FindComponentInChildren<UILabel>( "text" ).text = dataManager.GetGameText( "text_unlock" );
		}
		else
		{
			this.ui_lock.gameObject.SetActive( false );
			btn_lock.FindComponentInChildren<UILabel>( "text" ).text = dataManager.GetGameText( "text_lock" );
		}

		// 제목 / 내용.
		ui_msg_title.text = string.Format( "[{0}]", postBoxData.subject );
		ui_msg_desc.text = postBoxData.body;

		// 아이템 첨부.
		SetAttachItem();
	}

	/// <summary>
	/// Shows or hides the attachment area and picks its look by attachment kind. For example, with
	/// attach_value 5 the label reads x5, and for friend points it is overwritten to FP x5.
	/// </summary>
	private void SetAttachItem()
	{
		// 첨부 아이템 없음.
		if( postBoxData == null || postBoxData.AttachItemType() == ApiPostBoxData.AttachItem.None )
		{
			ui_item_group.SetActive( false );
			ui_item_count.enabled = false;
			return;
		}
		
		ui_item_group.SetActive( true );
		ui_item_count.enabled = true;

		// 수량.
		ui_item_count.text = string.Format( "x{0}", postBoxData.attach_value );

		// 종류별.
		switch( postBoxData.AttachItemType() )
		{
			// 크리스탈.
			case ApiPostBoxData.AttachItem.Crystal:
			{
				ui_icon.spriteName = "crystal";
				ui_icon.MakePixelPerfect();
				break;
			}
			// 골드.
			case ApiPostBoxData.AttachItem.Gold:
			{
				ui_icon.spriteName = "icon_gold_l";
				ui_icon.MakePixelPerfect();
				break;
			}
			// 친구포인트.
			case ApiPostBoxData.AttachItem.FriendPoint:
			{
				ui_icon.spriteName = "icon_f-point";
				ui_item_count.text = string.Format( "FP x{0}", postBoxData.attach_value );
				ui_icon.MakePixelPerfect();
				break;
			}
			// 캐릭터.
			case ApiPostBoxData.AttachItem.Unit:
			{
				// Characters are drawn with a unit slot prefab instead of the sprite, looked up by
				// attach_oid cast to int, and shrunk to three quarters size.
				ui_icon.gameObject.SetActive( false );

				GameObject ui_unit_slot = NGUITools.AddChild( ui_item_group, ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" ) );
				UIUnitSlot unitSlot = ui_unit_slot.GetComponent<UIUnitSlot>();

				ExCharacterData character = dataManager.GetExportCharacter( (int)postBoxData.attach_oid );
				unitSlot.infoType = UIUnitSlot.InfoType.None;
				unitSlot.SetUserCharacter( new UserCharacter( character ), true );

				// Scale.
				unitSlot.transform.localScale = new Vector3( 0.75f,0.75f );

				break;
			}
		}
	}

	/// <summary>
	/// Greys out a button that has a widget, or hides one that has none, and switches its 2D
	/// collider so a disabled button takes no clicks.
	/// </summary>
	private void SetButtonEnabled( GameObject button, bool is_enabled )
	{
		// 색상 Change.
		UIWidget ui_widget = button.GetComponent<UIWidget>();
		if( ui_widget != null )
		{
			ui_widget.color = is_enabled ? Color.white : Color.grey;
		}
		else
		{
			button.SetActive( is_enabled );
		}

		// 충돌체 Check.
		BoxCollider2D collider = button.GetComponent<BoxCollider2D>();
		if( collider != null )
		{
			collider.enabled = is_enabled;
		}
	}

	// Event.
	// Delete.
	private void OnClickDelete()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
		if( postBoxData == null )
		{
			return;
		}
		// Held messages are never deleted, even if a click reaches this handler.
		if( postBoxData.is_hold )
		{
			return;
		}

		// apiParam.msg : 0.ok / 1.cancel
		UIPopupBase popup = UIPopupBase.Push( "ui_popup_common_OkCancel" );
		popup.PopupText = dataManager.GetGameText( "postbox_delete_msg" );
		UILocaleText ui_locale_text = popup.transform.FindChild( "btn_ok/Label" ).GetComponent<UILocaleText>();
		if( ui_locale_text != null )
		{
			ui_locale_text.findKey = "delete";
			ui_locale_text.ApplyLableValue();
		}

		popup.onPopupMessage = delegate( UIPopupBase popupBase ) 
		{
			// The confirmation is popped whatever the answer; only msg 0 sends the remove request,
			// and a successful removal is passed on as custom code 0.
			UIPopupBase.Pop( popupBase );

			if( popupBase.popupParam.msg == 0 )
			{
				ApiManager apiManager = Singleton<ApiManager>.Instance;
				apiManager.ShowProgress = true;
				StartCoroutine( apiManager.ApiPostBoxRemove( postBoxData.postbox_oid,
				delegate( ApiHttpResult result )
				{
					apiManager.ShowProgress = false;
					if( result.isApiError )
					{
						apiManager.ShowApiErrorPopup(result, null);
						return;
					}

					// 갱신.
					if( result.isSuccess )
					{
						OnPopupCustom( 0,null );
					}
					return;
				}));
			}
			return;
		};
	}
	// Lock.
	private void OnClickLock()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );

		if( postBoxData == null )
		{
			return;
		}

		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		// Sends the opposite of the current hold flag without changing the local data, and passes
		// success on through OnPopupOk.
		StartCoroutine( apiManager.ApiPostBoxHold( postBoxData.postbox_oid,!postBoxData.is_hold,
			delegate( ApiHttpResult result )
			{
				apiManager.ShowProgress = false;
				if( result.isApiError )
				{
					apiManager.ShowApiErrorPopup(result, null);
					return;
				}

				if( result.isSuccess )
				{
					OnPopupOk();
				}
				return;
			}));
	}
	// Close.
	private void OnClickClose()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
		// Closing reports a cancel, whereas claiming and locking report ok.
		OnPopupCancel();
	}
	// Ok.
	private void OnClickOk()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
		if( postBoxData == null )
		{
			return;
		}

		ApiManager apiManager = Singleton<ApiManager>.Instance;

		// 크리스탈.
		if( postBoxData.AttachItemType() == ApiPostBoxData.AttachItem.Crystal )
		{
			// For crystal rewards the navigation bar is told to animate the increase starting from
			// this popup's icon; the flag is cleared as soon as the reply arrives, whatever the
			// outcome.
			UIGlobalNavigation.Instance.is_crystal_increase = true;
			UIGlobalNavigation.Instance.crystal_start_target = ui_icon.transform;
		}

		apiManager.ShowProgress = true;
		StartCoroutine( apiManager.ApiPostBoxReward( postBoxData.postbox_oid,
			delegate( ApiHttpResult result )
			{
				UIGlobalNavigation.Instance.is_crystal_increase = false;
				apiManager.ShowProgress = false;
				if( result.isApiError )
				{
					// After an API error, the error popup's callback reloads the message list,
					// which then reports custom code 1.
					apiManager.ShowApiErrorPopup( result,
						delegate( UIPopupBase popupBase ) 
						{
							// 받은사람 정보를 갱신한다.
							ReloadPostBoxDataList();
						} );
					return;
				}

				if( result.isSuccess )
				{
					OnPopupOk();
				}
				return;
			}));
	}

	// Reload.
	private void ReloadPostBoxDataList()
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		// Fetches the message list again and reports custom code 1 whether or not the request
		// succeeded; the fetched result is not read here.
		StartCoroutine( apiManager.ApiPostBoxList(
			delegate( ApiHttpResult result )
			{
				apiManager.ShowProgress = false;
				OnPopupCustom( 1,null );
				return;
			}));
	}
}
