/*
 * Runs a slide-out emoji picker and the emoji bubbles shown above each player's status slot. Start
 * reads the local user id and the emoji data, fills the grid with one clickable item per entry,
 * and snaps the box closed. Clicking an item closes the box, shows that emoji over the local
 * user's slot and, when a GameManager exists, sends the item's index through the socket manager.
 * ShowEmojiMessage shows emojis for other users. emojiSlotList keeps at most one bubble per slot;
 * a new bubble replaces the old one, and each bubble clears its entry and destroys itself when its
 * animation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;


public class UIEmojiControl : MonoBehaviour
{
	public UpdateType tweenUpdateType = UpdateType.TimeScaleIndependentUpdate;

	UISprite ui_container;
	UIScrollView ui_scroll;
	UIGrid ui_grid;
	UISprite btn_arrow;

	private bool is_open_box = false;
	private bool is_active_box = true;

	private List< ExportEmojiData > emojiDatalist;
	/// <summary>
	/// One entry per status slot, 0 to 3, as ShowEmojiSlot checks; an active entry blocks that user
	/// from sending another emoji.
	/// </summary>
	private GameObject[] emojiSlotList = new GameObject[4];

	public long MyUserOid = 0;

	GameManager gameManager { get { return GameManager.Instance; } }

	public bool IsEnable
	{
		get { return gameObject.activeSelf; }
		set{ gameObject.SetActive( value ); }
	}

	/// <summary>
	/// Setting has no effect while the box is inactive, so a greyed-out box cannot be opened.
	/// </summary>
	public bool IsOpenEmojiBox
	{
		get { return is_open_box; }
		set{
			if ( IsActiveEmojiBox ) 
			{
				SetOpenEmojiBox( value );
			}
		}
	}

	public bool IsActiveEmojiBox
	{
		get { return is_active_box; }
		set{ 
			if (value) 
			{
				ui_container.color = Color.white;
			} 
			else 
			{
				ui_container.color = Color.gray;
				// The box is closed before is_active_box becomes false, because the IsOpenEmojiBox
				// setter only acts while the box is still active.
				IsOpenEmojiBox = false;
			}

			is_active_box = value;
		}
	}

	void Awake()
	{
		Transform trans = this.transform;

		ui_container = trans.FindChild( "ui_container" ).GetComponent< UISprite >();
		ui_scroll = trans.FindChild( "ui_container/ui_scroll" ).GetComponent< UIScrollView >();
		ui_grid = trans.FindChild( "ui_container/ui_scroll/ui_grid" ).GetComponent< UIGrid >();
		btn_arrow = trans.FindChild( "ui_container/btn_arrow" ).GetComponent< UISprite >();

		FGEventListener.Get( btn_arrow.gameObject ).onClick = OnClickButtonArrow;
	}
	
	void Start ()
	{
		// Without a GameManager the id stays 0 and GetOwnerUnitIndex falls back to slot 0.
		MyUserOid = (gameManager == null) ? 0 : gameManager.MyUserOid;

		emojiDatalist = Singleton< DataManager >.Instance.GetEmojiDataList();

		LoadEmojiObjectList();
		// The forced close sets the position directly instead of tweening.
		SetOpenEmojiBox( false, true );
	}

	void LoadEmojiObjectList()
	{
		Transform ui_grid_trans = ui_grid.transform;
		FGUtil.DestroyChild( ui_grid_trans );

		if ( emojiDatalist != null )
		{
			for ( int index=0; index < emojiDatalist.Count; ++index )
			{
				ExportEmojiData emojiData = emojiDatalist[ index ];
				GameObject item = NGUITools.AddChild( ui_grid.gameObject, ResourceHelper.LoadEmojiObject( emojiData.res_image ) );
				item.name = string.Format( "item_{0}", index );

				item.AddComponent< UIDragScrollView >();
				item.transform.localScale = new Vector3( 0.8f, 0.8f );

				Animator animator = item.GetComponent< Animator >();
				animator.enabled = false;

				UIEventListener.Get( item ).onClick = this.OnClickEmojiItem;
			}
		}

		ui_grid.Reposition();
		ui_scroll.ResetPosition();
	}

	void OnClickButtonArrow()
	{
		IsOpenEmojiBox = ! this.IsOpenEmojiBox;
	}

	void OnClickEmojiItem( GameObject item )
	{
		if ( ! IsAllowEmoji() ) 
			return;

		IsOpenEmojiBox = false;
		
		Transform emojiItemTrans = item.transform;

		Transform emojiGridTrans = ui_grid.transform;
		// The id that is shown and sent is the clicked item's child position in the grid, which
		// equals its emojiDatalist index while the grid keeps load order.
		for ( int i=0; i < emojiGridTrans.childCount; ++ i )
		{
			if ( emojiGridTrans.GetChild( i ) == emojiItemTrans )
			{
				ShowEmojiSlot( GetOwnerUnitIndex( MyUserOid ), i );

				if ( gameManager != null )
				{
					StartCoroutine( gameManager.CachedGameSocketManager.CallEmojiMessage( i ) );
				}
				break;
			}
		}
	}

	void SetOpenEmojiBox( bool is_open, bool is_force = false )
	{
		if ( IsEnable == false )
			return;

		is_open_box = is_open;

		Transform trans = ui_container.transform;
		Vector3 pos = trans.localPosition;

		if ( is_open_box )
		{
			btn_arrow.flip = UIBasicSprite.Flip.Nothing;
			pos.x = 0;
		}
		else
		{
			btn_arrow.flip = UIBasicSprite.Flip.Horizontally;
			// Open puts the container at x 0; closed slides it to x 594 and flips the arrow.
			pos.x = 594.0f;
		}

		if (is_force) 
		{
			trans.localPosition = pos;
			return;
		}

		TweenParms parms = new TweenParms ();
		parms.Prop ("localPosition", pos);
		parms.UpdateType (tweenUpdateType);
		// The scroll view is refreshed once the slide finishes.
		parms.OnComplete (() => 
		{ ui_scroll.UpdatePosition(); });
		
		HOTween.To (trans, 0.20f, parms);
	}

	bool IsAllowEmoji( )
	{
		// Returns false while the local user's own bubble is still active, so one emoji must end
		// before the next is sent.
		int index = this.GetOwnerUnitIndex( this.MyUserOid );
		if ( emojiSlotList[ index ] != null && emojiSlotList[ index ].activeSelf )
			return false;

		return true;
	}
	
	public void OnChangeGameState()
	{
		GameManager.GameState state = (GameManager.GameState)gameManager.CurrentState;
		// Fewer than two connected users disables the box whatever the state. In KillUnitState the
		// box is enabled. In the turn, waiting and enemy attack states it is disabled only while
		// the local user's unit is acting. Other states leave it unchanged.
		if (gameManager.ConnectedUserCount <= 1)
		{
			IsActiveEmojiBox = false;
		}
		else if (state == GameManager.GameState.KillUnitState)
		{
			IsActiveEmojiBox = true;
		}
		else if (state == GameManager.GameState.UserTurnState
		         || state == GameManager.GameState.WaitingState
		         || state == GameManager.GameState.EnemyAttackState)
		{
			if ( IsActiveMyTurn() )
			{
				IsActiveEmojiBox = false;
			}
			else
			{
				IsActiveEmojiBox = true;
			}
		}
		else 
		{
		}
	}

	/// <summary>
	/// Returns the status-list position whose owner matches userOid; an unmatched id or a missing
	/// GameManager yields 0.
	/// </summary>
	int GetOwnerUnitIndex( long userOid )
	{
		int index = 0;
		if ( gameManager != null )
		{
			for ( int i=0; i < gameManager.uiData.uiUserStatusList.Length; ++ i ) 
			{
				if ( gameManager.uiData.uiUserStatusList[i].Owner.UserOid == userOid )
				{
					index = i;
					break;
				}
			}
		}
		return index;
	}

	bool IsActiveMyTurn()
	{
		if ( gameManager != null 
		    && gameManager.IsUserTurn 
		    && gameManager.ActiveUnit != null
		    && gameManager.ActiveUnit.OwnerUserOid == MyUserOid )
		{
			return true;
		}
		return false;
	}

	public void ShowEmojiMessage( long userOid, int emoji_id )
	{
		ShowEmojiSlot( GetOwnerUnitIndex( userOid ), emoji_id );
	}

	void ShowEmojiSlot( int index, int emoji_id )
	{
		// The range 0 to 3 matches the four entries of emojiSlotList.
		if ( index < 0 || index > 3 )
			return;

		if ( emojiDatalist == null )
			return;

		if ( emoji_id < 0 || emojiDatalist.Count <= emoji_id )
			return;

		ExportEmojiData emojiData = emojiDatalist[ emoji_id ];

		GameObject emojiSlotItem = emojiSlotList[ index ];
		if ( emojiSlotItem != null )
		{
			Destroy( emojiSlotItem );
			emojiSlotItem = null;
		}

		emojiSlotItem = NGUITools.AddChild( this.gameObject, ResourceHelper.LoadEmojiObject( emojiData.res_image ) );
		emojiSlotItem.name = string.Format( "emoji_slot_{0}", index );

		BoxCollider2D collider = emojiSlotItem.GetComponent< BoxCollider2D >();
		if ( collider != null )
		{
			collider.enabled = false;
		}

		emojiSlotItem.SetActive(true);
		emojiSlotList[ index ] = emojiSlotItem;

        if (gameManager == null)
        {
			emojiSlotItem.transform.position = Vector3.zero;
			// Without a GameManager, slots are spaced 150 apart from x -225, for example index 2
			// gives -225 + 300 = 75 at y -300, mapped through the item's own transform after its
			// world position is zeroed.
			Vector3 pos = emojiSlotItem.transform.TransformPoint( new Vector3( -225 + ( index * 150 ), -300 ) );
			emojiSlotItem.transform.position = pos;
		}
		else
		{
			Vector3 pos = gameManager.uiData.uiUserStatusList[index].transform.position;
			// Places the bubble one unit above that user's status widget.
			pos.y += 1.0f;
			emojiSlotItem.transform.position = pos;
		}

		AnimationEventTrigger aniTrigger = emojiSlotItem.GetComponent< AnimationEventTrigger >();
		if ( aniTrigger != null )
		{
			// The handler searches for this exact object instead of using index, because a newer
			// bubble may already occupy the slot, and only clears the matching entry before
			// destroying the bubble.
			aniTrigger.onAnimationEnd.Add( new EventDelegate( delegate() 
			                                                 {
				for ( int i=0; i < emojiSlotList.Length; ++ i )
				{
					if ( emojiSlotList[i] == emojiSlotItem )
					{
						emojiSlotList[i] = null;
						break;
					}
				}
				Destroy( emojiSlotItem );
			} ) );
		}
		else
		{
			// Without an animation-end trigger, a timer coroutine removes the bubble.
			StartCoroutine( EmojiSlotCloseCheck( emojiSlotItem ) );
		}
	}

	IEnumerator EmojiSlotCloseCheck( GameObject emojiSlotitem )
	{
		Animator animator = emojiSlotitem.GetComponent< Animator >();
		if ( animator != null )
		{
			animator.SetBool( "emoji_ani", true );
			// Waits one frame so the animator has entered the triggered state before its length is
			// read.
			yield return null;

			AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo( 0 );
			yield return new WaitForSeconds( stateinfo.length );
		}
		else
		{
			// Bubbles without an Animator stay for 3 seconds.
			yield return new WaitForSeconds( 3.0f );
		}

		for ( int i=0; i < this.emojiSlotList.Length; ++ i )
		{
			if ( emojiSlotList[i] == emojiSlotitem )
			{
				emojiSlotList[i] = null;
				break;
			}
		}

		Destroy( emojiSlotitem );
	}
}
