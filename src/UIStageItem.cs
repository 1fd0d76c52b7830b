/*
 * A stage entry in a list shows the boss icon and element, AP cost, event badge, stage name, and
 * new or cleared state with rank. Awake finds the child widgets by path once, and the StageInfo
 * setter redraws all of them through SetStageData, so the setter depends on Awake having run. A
 * click passes the item to onClickItem when a handler is set.
 */
using System;
using UnityEngine;

public class UIStageItem : MonoBehaviour {
	public const string PrefabPath = "prefabs/GNBSingle/ui_stage_item";
	UITexture ui_unit_icon;
	UISprite bg_icon;
	UISprite ui_property;
	UISprite ui_new;
	UILabel ui_stamina;
	UILabel ui_half;
	UILabel ui_stage_name;
	UISprite ui_rank_text;
	UISprite ui_stage_rank;
	UISprite ui_event;
	/// <summary>ステージ選択が行われた時にコールバックされる</summary>
	public Action<UIStageItem> onClickItem;
	
	/// <summary>
	/// This is the serialized backing field. Only the StageInfo setter redraws the item, so writing
	/// this field directly leaves the display stale.
	/// </summary>
	[SerializeField] ExStageData stageInfo;
	public ExStageData StageInfo {
		get { return stageInfo; }
		set { SetStageData(value); }
	}
	
	/// <summary>初期設定</summary>
	void Awake() {
		var trans = transform;
		// オブジェクト類の設定
		ui_unit_icon = trans.FindChild("ui_unit/ui_unit_icon").GetComponent<UITexture>();
		bg_icon = trans.FindChild("ui_unit/bg_icon").GetComponent<UISprite>();
		ui_property = trans.FindChild("ui_unit/ui_property").GetComponent<UISprite>();
		ui_new = trans.FindChild("ui_new").GetComponent<UISprite>();
		ui_stamina = trans.FindChild("ui_stamina").GetComponent<UILabel>();
		ui_half = trans.FindChild("ui_half").GetComponent<UILabel>();
		ui_stage_name = trans.FindChild("ui_stage_name").GetComponent<UILabel>();
		ui_rank_text = trans.FindChild("ui_rank_text").GetComponent<UISprite>();
		ui_stage_rank = trans.FindChild("ui_stage_rank/ui_rank").GetComponent<UISprite>();
		ui_event = trans.FindChild("ui_event").GetComponent<UISprite>();
		ui_event.gameObject.SetActive(false);
	}
	
	/// <summary>クリックされた場合、このUIStageItemをonClickItemに渡す</summary>
	void OnClick() {
		if(onClickItem == null) return;
		onClickItem(this);
	}
	
	/// <summary>ステージのデータから表示に使う情報をセットする</summary>
	/// <param name="stageData">表示するステージの情報</param>
	void SetStageData(ExStageData stageData) {
		stageInfo = stageData;
		// A null stage clears the item, but ui_half and ui_event keep whatever state the previous
		// stage left them in.
		if(stageInfo == null) {
			// 空登録。表示を初期化
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
			ui_new.spriteName = null;
			ui_stamina.text = null;
			ui_stage_name.text = null;
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			return;
		}
		// The tween is stopped and alpha reset to full so that a reused item never keeps a
		// half-faded mark. The tween is restarted further down only for uncleared stages.
		var tweenAlpha = ui_new.GetComponent<TweenAlpha>();
		tweenAlpha.enabled = false;
		ui_new.alpha = 1f;
		var dataManager = Singleton<DataManager>.Instance;
		// ユニットの項目
		var bossUnitInfo = dataManager.GetExportCharacter(stageInfo.boss_unit_id);
		if(bossUnitInfo == null) {
			ui_unit_icon.mainTexture = null;
			bg_icon.enabled = true;
			ui_property.spriteName = null;
		}
		else {
			ui_unit_icon.mainTexture = ResourceHelper.LoadCharacterIcon(bossUnitInfo.resourceData.resIcon);
			bg_icon.enabled = false;
			ui_property.spriteName = SpriteNameHelper.GetElementName(bossUnitInfo.element);
		}
		// イベント時のAP値の処理
		int ema = dataManager.NowEventAP(stageInfo.bc_cost);
		if(ema == stageInfo.bc_cost){
			ui_half.gameObject.SetActive(false);
		}else{
			ui_half.gameObject.SetActive(true);
			ui_half.text = ema.ToString();
		}
		
		// 開催中のイベントの処理
		var eventType = dataManager.NowEventType();
		// The event type string itself is used as the badge sprite name.
		if(!String.IsNullOrEmpty(eventType)){
			ui_event.gameObject.SetActive(true);
			ui_event.spriteName = eventType;
			ui_event.MakePixelPerfect();
		}else{
			ui_event.gameObject.SetActive(false);
		}
		
		// スタミナと名前の項目
		ui_stamina.text = string.Format("AP {0}", stageInfo.bc_cost);
		ui_stage_name.text = stageInfo.name;
		// クリア・新着の表示
		if(!stageInfo.IsClear) {
			ui_new.spriteName = "quest_icon_new";
			ui_rank_text.gameObject.SetActive(false);
			ui_stage_rank.gameObject.SetActive(false);
			tweenAlpha.enabled = true;
		} else {
			ui_new.spriteName = "quest_icon_clear";
			ui_rank_text.gameObject.SetActive(true);
			ui_stage_rank.gameObject.SetActive(true);
			// MakePixelPerfect resizes the rank sprite to the native size of whichever sprite was
			// chosen.
			ui_stage_rank.spriteName = SpriteNameHelper.GetStageRankNameSmall(stageInfo.ClearRank);
			ui_stage_rank.MakePixelPerfect();
		}
	}
}
