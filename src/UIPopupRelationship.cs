/*
 * Plays a sequence of reward reveals, one per queued reward, with a tap between them. Callers
 * queue rewards with SetRewardItem or SetRewardList, and Start then runs RelationshipReward. After
 * a one-second delay it shows each entry as a currency icon or a character slot, then polls
 * NEXT_STEP, which NextStep sets when the popup root is clicked. OnTouchAble re-arms the tap area
 * that NextStep disables. When the list ends, or an entry with oid 0 is reached, the popup
 * finishes through OnPopupOk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPopupRelationship : UIPopupBase
{
	private class rewardItem
	{
		public int oid = 0;
		public int value = 0;
	}

	DataManager dataManager;
	UILabel count;
	UISprite Reward_Icon;
	Animator reward_ani;
	GameObject UnitSlotPrefab;
	GameObject touchScreen;
	Transform trans;
	List<rewardItem> RewardList;
	/// <summary>
	/// Set by a tap and cleared at the start of each reward; the coroutine moves on only once it is
	/// true.
	/// </summary>
	bool NEXT_STEP;

	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		RewardList = new List<rewardItem>();
		trans = transform;
		Reward_Icon = trans.FindChild("ef_result_reward_point/Reward_Icon").GetComponent<UISprite>();
		reward_ani = trans.FindChild("ef_result_reward_point").GetComponent<Animator>();
		count = Reward_Icon.transform.FindChild("count").GetComponent<UILabel>();
		touchScreen = trans.FindChild ("ef_result_reward_point/touch_screen").gameObject;
		UnitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		UIEventListener.Get(trans.gameObject).onClick = NextStep;
  	}
	
	void NextStep( GameObject obj )
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		touchScreen.SetActive(false);
		trans.GetComponent<Collider2D>().enabled = false;
		NEXT_STEP = true;
	}

	public void OnTouchAble()
	{
		touchScreen.SetActive (true);
		trans.GetComponent<Collider2D>().enabled = true;
	}

	void Start()
	{
		touchScreen.SetActive(false);
		reward_ani.gameObject.SetActive(false);
		StartCoroutine( RelationshipReward() );
	}

	public override bool OnKeyBack ()
	{
		// The back key is not taken, so only taps advance the sequence.
		return false;
	}

	public void SetBgTexture(bool active = false)
	{
		trans.FindChild("ui_bg").GetComponent<UITexture>().enabled = active;
	}

	public void SetRewardItem(	ApiChapterReward chapterReward )
	{
		rewardItem item = new rewardItem();
		item.oid = chapterReward.reward_oid;
		item.value = chapterReward.reward_value;
		RewardList.Add (item);
	}

	public void SetRewardList( ApiUserFriend[] relationshipList )
	{
		// Only friends whose relationship point reward is achieved are queued, in array order.
		for (int i = 0; i < relationshipList.Length; i++) {
			if( relationshipList[i].is_rspoint_achieve )
			{
				rewardItem item = new rewardItem();
				item.oid = relationshipList[i].rspoint_reward_oid;
				item.value = relationshipList[i].rspoint_reward_value;
				RewardList.Add (item);
			}
		}
	}
	
	IEnumerator RelationshipReward() 
	{
		yield return new WaitForSeconds(1f);
		
		// Count is read on every pass, so rewards queued while earlier ones are on screen are
		// still shown.
		for (int i = 0; i < RewardList.Count; i++)
		{
			reward_ani.gameObject.SetActive( true );
			NEXT_STEP = false;
			// An oid of 0 ends the whole sequence and skips any later entries.
			if (RewardList [i].oid == 0) {
				
				break;
			} else {
				Reward_Icon.enabled = true;
				UIUnitSlot unitslot;
				// The count label is the icon's only child until the first pass, so the slot is
				// created once, named, and found by that name afterwards.
				if( Reward_Icon.transform.childCount == 1 )
				{
					unitslot = NGUITools.AddChild( Reward_Icon.gameObject,UnitSlotPrefab ).GetComponent<UIUnitSlot>();
					unitslot.name = "unitslot";
					unitslot.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
				}
				else
				{
					unitslot = Reward_Icon.transform.FindChild("unitslot").GetComponent<UIUnitSlot>();
				}
				unitslot.gameObject.SetActive(false);
				switch ((RewardType) RewardList [i].oid) {
				case RewardType.CRYSTAL:
					Reward_Icon.spriteName = "crystal";
					Reward_Icon.MakePixelPerfect();
					count.text = "x" + RewardList[i].value;
					break;
				case RewardType.GOLD:
					Reward_Icon.spriteName = "icon_gold_l";
					Reward_Icon.MakePixelPerfect();
					count.text = "x" + RewardList[i].value;
					break;
				case RewardType.FRIENDPOINT:
					Reward_Icon.spriteName = "icon_f-point";
					Reward_Icon.MakePixelPerfect();
					count.text = "x" + RewardList[i].value;
					break;
				case RewardType.AP:
					Reward_Icon.spriteName = "icon_ap";
					Reward_Icon.MakePixelPerfect();
					count.text = "x" + RewardList[i].value;
					break;
				// Any oid that is not a currency type is treated as a character id; the icon is
				// hidden and the count label shows the character's name.
				default:
					Reward_Icon.enabled = false;
					ExCharacterData data = Singleton<DataManager>.Instance.GetExportCharacter(RewardList[i].oid);
					unitslot.gameObject.SetActive(true);
					unitslot.infoType = UIUnitSlot.InfoType.None;
					unitslot.SetUserCharacter(new UserCharacter(data), true);
					count.text = data.name;
					break;
				}
				
				reward_ani.gameObject.SetActive(true);

				while( !NEXT_STEP )
				{
					yield return new WaitForSeconds(0.5f);
				}

				// The reveal animation replays only when another reward follows.
				if( i < RewardList.Count-1 )
					reward_ani.Play ("ef_result_reward_point");
			}
			
		}
		
		yield return null;
		
		OnPopupOk();
	}
}
