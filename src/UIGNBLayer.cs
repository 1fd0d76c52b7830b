/*
 * Keeps a lazily built static table that maps each navigation layer mode to a layer component
 * type, a prefab name and a parent mode. The static functions use that table to preload,
 * instantiate and destroy layers and to walk from a layer up to its root. LayerInfoLoad has to run
 * before GetLayerInfo, LayerParent, LayerRoot, LayerLoad or OnGNBLayerBack, because those read the
 * dictionary and it stays null until then. Each instance records its mode and table entry when
 * LayerLoad creates it. The base class also supplies default back navigation through the parent
 * link, default title and background kinds, and fade or slide transitions that HOTween runs on a
 * UIPanel's alpha and on the transform's local position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIGNBLayer : MonoBehaviour
{
	/// <summary>
	/// Length in seconds of every tween that OnGNBFadeMode starts. The delay argument comes before
	/// it, so a call with delay 0.2 finishes about 0.7 seconds later.
	/// </summary>
	public const float  layerFadeDuration = 0.5f;

	/// <summary>
	/// LayerLoad sets this to the table entry for gnbLayerMode.
	/// </summary>
	public GNBLayerInfo gnbLayerInfo;

	#region property
	/// <summary>
	/// LayerLoad sets this right after it finds or adds the component. OnGNBLayerBack looks it up
	/// in the static table.
	/// </summary>
	public GNBLayerMode gnbLayerMode { get; set; }
	#endregion

	#region virtual function
	/// <summary>
	/// Finds this layer's table entry and asks UIGlobalNavigation to go back to the entry's parent.
	/// For example, Quest_Stage goes back to Quest_Act. If the mode has no entry, it returns null
	/// and does not navigate. A top-level tab passes GNB_None as the target.
	/// </summary>
	public virtual UIGNBLayer OnGNBLayerBack()
	{
		GNBLayerInfo info = GetLayerInfo(gnbLayerMode);

		if (info == null)
		{
			return null;
		}
		return UIGlobalNavigation.Instance.GNBLayerBack(info.parentLayer);
	}

	/// <summary>
	/// Default title kind for a layer; subclasses override it.
	/// </summary>
	public virtual GNBTitleType GetGNBTitleType()
	{
		return GNBTitleType.SubTitle;
	}

	/// <summary>
	/// Default background kind is None; subclasses override it.
	/// </summary>
	public virtual LayerBGType GetLayerBGType()
	{
		return LayerBGType.None;
	}

	/// <summary>
	/// The default change finishes at once: it calls the callback with true, if one was given,
	/// before returning.
	/// </summary>
	public virtual void OnGNBLayerChange(Action<bool> onComplete)
	{
		if (onComplete != null) onComplete(true);
	}

	/// <summary>
	/// UnLoadLayer calls this hook just before it destroys the GameObject. It is empty by default.
	/// </summary>
	protected virtual void OnGNBLayerDestroy()
	{

	}
	

	/// <summary>
	/// Every branch first sets the start position and alpha, so the tween always begins from a
	/// known state whatever an earlier transition left behind. For a mode value that matches no
	/// branch, nothing is animated and onFinished is not called.
	/// </summary>
	public virtual void OnGNBFadeMode(GNBFadeMode fadeMode, float delay, Action onFinished)
	{
		Transform trans = transform;
		GameObject goTween = gameObject;
		UIPanel panel = goTween.GetComponent<UIPanel>();
		// The alpha tweens need a UIPanel, so one is added when the prefab has none.
		if(panel == null) panel = goTween.AddComponent<UIPanel>();
		
		if(fadeMode == GNBFadeMode.FadeIn )
		{			
			trans.localPosition = Vector3.zero;
			panel.alpha = 0.0f;
			
			// HOTween finds the "alpha" property by name and advances it in the regular Update
			// loop. The completion lambda passes the caller's callback through only when it is not
			// null.
			TweenParms parms = new TweenParms()
				.Prop("alpha", 1f)
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {
						if(onFinished != null) onFinished();	
					});
			HOTween.To(panel, layerFadeDuration, parms);
		}
		else if(fadeMode == GNBFadeMode.FadeOut)
		{
			trans.localPosition = Vector3.zero;
			panel.alpha = 1.0f;

			TweenParms parms = new TweenParms()
				.Prop("alpha", 0f)
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {	
						if(onFinished != null) onFinished();	
					});
			HOTween.To(panel, layerFadeDuration, parms);
		}
		else if(fadeMode == GNBFadeMode.SlideInLeft )
		{
			// Slides in from x = 640 to the centre. Only the position tween carries onFinished.
			// The alpha tween beside it has the same delay and duration, so both end together.
			trans.localPosition = new Vector3(640, 0, 0);
			
			TweenParms parms = new TweenParms()
				.Prop("localPosition", Vector3.zero)
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {
						// Sets the final position again on completion, so the layer ends exactly
						// at zero.
						trans.localPosition = Vector3.zero;
						if(onFinished != null) onFinished();	
					});
			HOTween.To(trans, layerFadeDuration, parms);

			// Alpha starts at 0 and rises together with the slide, so the layer fades in as it
			// moves.
			panel.alpha = 0;
			parms = new TweenParms()
				.Prop("alpha", 1f)
					.Delay(delay)
					.UpdateType(UpdateType.Update);
			HOTween.To(panel, layerFadeDuration, parms);
		}
		else if( fadeMode == GNBFadeMode.SlideInRight )
		{
			// Mirror of SlideInLeft: starts at x = -640 and moves to the centre.
			trans.localPosition = new Vector3(-640, 0, 0);
						
			TweenParms parms = new TweenParms()
				.Prop("localPosition", Vector3.zero)
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {
						trans.localPosition = Vector3.zero;
						if(onFinished != null) onFinished();	
					});
			HOTween.To(trans, layerFadeDuration, parms);
			
			panel.alpha = 0;
			parms = new TweenParms()
				.Prop("alpha", 1f)
					.Delay(delay)
					.UpdateType(UpdateType.Update);
			HOTween.To(panel, layerFadeDuration, parms);
		}
		else if( fadeMode == GNBFadeMode.SlideOutLeft )
		{
			// Slides from the centre to x = -640 while alpha drops from 1 to 0. The layer is left
			// off-centre and transparent.
			trans.localPosition = Vector3.zero;
			
			TweenParms parms = new TweenParms()
				.Prop("localPosition", new Vector3(-640, 0, 0))
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {
						// Pins the end point exactly, so the layer stays at x = -640 after the
						// callback runs.
						trans.localPosition = new Vector3(-640, 0, 0);
						if(onFinished != null) onFinished();	
					});
			HOTween.To(trans, layerFadeDuration, parms);

			panel.alpha = 1;
			parms = new TweenParms()
				.Prop("alpha", 0f)
					.Delay(delay)
					.UpdateType(UpdateType.Update);
			HOTween.To(panel, layerFadeDuration, parms);
		}
		else if( fadeMode == GNBFadeMode.SlideOutRight )
		{
			// Mirror of SlideOutLeft: the layer ends at x = 640.
			trans.localPosition = Vector3.zero;
			
			TweenParms parms = new TweenParms()
				.Prop("localPosition", new Vector3(640, 0, 0))
					.Delay(delay)
					.UpdateType(UpdateType.Update)
					.OnComplete(() => {
						trans.localPosition = new Vector3(640, 0, 0);
						if(onFinished != null) onFinished();	
					});
			HOTween.To(trans, layerFadeDuration, parms);
			
			panel.alpha = 1 ;
			parms = new TweenParms()
				.Prop("alpha", 0f)
					.Delay(delay)
					.UpdateType(UpdateType.Update);
			HOTween.To(panel, layerFadeDuration, parms);
		}
	}
	#endregion

	#region static function
	/// <summary>
	/// Shared by all instances and static calls. Each key is a mode, and each value holds the
	/// component type, the prefab name and the parent mode.
	/// </summary>
	private static Dictionary<GNBLayerMode, GNBLayerInfo> gnbLayerTreeDic;
	
	/// <summary>
	/// Builds the table only on the first call; later calls do nothing. Dictionary.Add throws on a
	/// duplicate key, so each mode may appear only once here.
	/// </summary>
	public static void LayerInfoLoad()
	{
		if(gnbLayerTreeDic == null)
		{
			gnbLayerTreeDic = new Dictionary<GNBLayerMode, GNBLayerInfo>();
			// Top-level tabs use GNB_None as their parent, which is where LayerRoot stops and what
			// OnGNBLayerBack passes on.
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Main, new GNBLayerInfo(typeof(UIGNBMain), "ui_gnb_main", GNBLayerMode.GNB_None));
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Unit, new GNBLayerInfo(typeof(UIGNBUnit), "ui_gnb_unit", GNBLayerMode.GNB_None));
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Shop, new GNBLayerInfo(typeof(UIGNBShop), "ui_gnb_shop", GNBLayerMode.GNB_None));
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Gacha, new GNBLayerInfo(typeof(UIGNBGacha), "ui_gnb_gacha", GNBLayerMode.GNB_None));
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Friend, new GNBLayerInfo(typeof(UIGNBFriend), "ui_gnb_friend", GNBLayerMode.GNB_None));
			gnbLayerTreeDic.Add(GNBLayerMode.GNB_Menu, new GNBLayerInfo(typeof(UIGNBMenu), "ui_gnb_menu", GNBLayerMode.GNB_None));

			gnbLayerTreeDic.Add(GNBLayerMode.Achievement, new GNBLayerInfo(typeof(UIAchieve), "ui_gnb_achievement", GNBLayerMode.GNB_Main));
			// Two modes can share one prefab under different component types. LayerLoad adds the
			// listed type when the prefab lacks it.
			gnbLayerTreeDic.Add(GNBLayerMode.AchievementComplete, new GNBLayerInfo(typeof(UIAchieveComplete), "ui_gnb_achievement", GNBLayerMode.GNB_Main));
			gnbLayerTreeDic.Add(GNBLayerMode.PostBoxList, new GNBLayerInfo(typeof(UIPostBoxList), "ui_gnb_postbox", GNBLayerMode.GNB_Main));
			
			gnbLayerTreeDic.Add(GNBLayerMode.GamePlay_Mode_Select, new GNBLayerInfo(typeof(UIGamePlayMode), "ui_game_play_mode", GNBLayerMode.GNB_Main));
			
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Act,         new GNBLayerInfo(typeof(UIQuestAct),         "ui_quest_act",      GNBLayerMode.GamePlay_Mode_Select));
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Special,     new GNBLayerInfo(typeof(UIQuestSpecial),     "ui_quest_special",  GNBLayerMode.GamePlay_Mode_Select));
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Senario,     new GNBLayerInfo(typeof(UIQuestSenario),     "ui_quest_special",  GNBLayerMode.GamePlay_Mode_Select));
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Stage,        new GNBLayerInfo(typeof(UIQuestStage),        "ui_quest_stage",   GNBLayerMode.Quest_Act       ));
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Helper,       new GNBLayerInfo(typeof(UIQuestHelper),       "ui_quest_helper",  GNBLayerMode.Quest_Stage     ));
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_Team,         new GNBLayerInfo(typeof(UIQuestTeam),         "ui_quest_team",    GNBLayerMode.Quest_Helper    ));
			// UIUnitListTeamSet with the ui_unit_list prefab also appears under Multi_SelectTeam
			// and Unit_Team. Each mode gives it a different parent, and so a different back
			// target.
			gnbLayerTreeDic.Add(GNBLayerMode.Quest_TeamSelect,         new GNBLayerInfo(typeof(UIUnitListTeamSet),         "ui_unit_list",    GNBLayerMode.Quest_Team    ));

			gnbLayerTreeDic.Add(GNBLayerMode.Multi_SelectTeam,         new GNBLayerInfo(typeof(UIMultiSelectTeam),         "ui_multi_team",    GNBLayerMode.Quest_Stage      ));
			gnbLayerTreeDic.Add(GNBLayerMode.Multi_TeamUnitSelect,     new GNBLayerInfo(typeof(UIUnitListTeamSet),         "ui_unit_list",     GNBLayerMode.Multi_SelectTeam ));

			gnbLayerTreeDic.Add(GNBLayerMode.Multi_RoomWaiting,        new GNBLayerInfo(typeof(UIMultiRoomWaiting),        "ui_multi_room_waiting",    GNBLayerMode.Multi_SelectTeam ));

			gnbLayerTreeDic.Add(GNBLayerMode.Multi_RoomList,        new GNBLayerInfo(typeof(UIMultiRoomList),        "ui_multi_room_list",    GNBLayerMode.Multi_SelectTeam ));


			gnbLayerTreeDic.Add(GNBLayerMode.Unit_Team, new GNBLayerInfo(typeof(UIUnitTeam), "ui_unit_team", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_UpgradeList, new GNBLayerInfo(typeof(UIUpgradeList), "ui_unit_list", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_OverLevelList, new GNBLayerInfo(typeof(UIOverLevelList), "ui_unit_list", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_EvolutionList, new GNBLayerInfo(typeof(UIEvolutionList), "ui_unit_list", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_MutationList, new GNBLayerInfo(typeof(UIMutationList), "ui_unit_list", GNBLayerMode.GNB_Unit));

			gnbLayerTreeDic.Add(GNBLayerMode.Unit_Collection, new GNBLayerInfo(typeof(UICollection), "ui_collection", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_UnitBook, new GNBLayerInfo(typeof(UIUnitBook), "ui_unit_book", GNBLayerMode.Unit_Collection));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_TeamEmblem, new GNBLayerInfo(typeof(UIEmblem), "ui_gnb_emblem", GNBLayerMode.Unit_Collection));
			gnbLayerTreeDic.Add(GNBLayerMode.Emblem_Info, new GNBLayerInfo(typeof(UIEmblemInfo), "ui_gnb_emblem_info", GNBLayerMode.Unit_TeamEmblem));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_MiniNovel, new GNBLayerInfo(typeof(UIMiniNovel), "ui_mini_novel", GNBLayerMode.Unit_Collection));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_MiniNovelTeam, new GNBLayerInfo(typeof(UIMiniNovelTeam), "ui_mini_novel_team", GNBLayerMode.Unit_MiniNovel));
			
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_List, new GNBLayerInfo(typeof(UIUnitList), "ui_unit_list", GNBLayerMode.GNB_Unit));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_Sell, new GNBLayerInfo(typeof(UIUnitSellList), "ui_unit_list", GNBLayerMode.GNB_Unit));

			gnbLayerTreeDic.Add(GNBLayerMode.Unit_Select, new GNBLayerInfo(typeof(UIUnitListTeamSet), "ui_unit_list", GNBLayerMode.Unit_Team));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_Upgrade, new GNBLayerInfo(typeof(UIUpgradeUnit), "ui_unit_upgrade", GNBLayerMode.Unit_UpgradeList));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_ListUpgradeMat, new GNBLayerInfo(typeof(UIUpgradeMatList), "ui_unit_list", GNBLayerMode.Unit_Upgrade));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_OverLevelUpgrade, new GNBLayerInfo(typeof(UIOverLevelUpgrade), "ui_overlevel_upgrade", GNBLayerMode.Unit_OverLevelList));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_EvolutionUpgrade, new GNBLayerInfo(typeof(UIEvolutionUpgrade), "ui_evolution_upgrade", GNBLayerMode.Unit_EvolutionList));
			// The parent entry is added on the next line. That is fine, because parents are looked
			// up only when they are used, not while the table is built.
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_MutationUpgrade, new GNBLayerInfo(typeof(UIMutationUpgrade), "ui_mutation_upgrade", GNBLayerMode.Unit_MutationChoice));
			gnbLayerTreeDic.Add(GNBLayerMode.Unit_MutationChoice, new GNBLayerInfo(typeof(UIMutationChoice), "ui_mutation_choice", GNBLayerMode.Unit_MutationList));
			
			gnbLayerTreeDic.Add(GNBLayerMode.Shop_CrystalBuy, new GNBLayerInfo(typeof(UIShopCrystal), "ui_shop_crystal", GNBLayerMode.GNB_Shop));

			gnbLayerTreeDic.Add(GNBLayerMode.Menu_Option, new GNBLayerInfo(typeof(UIMenuOption), "ui_menu_option", GNBLayerMode.GNB_Menu));
			// The option sub-pages all use the UIMenuOption type and differ only in prefab and
			// mode.
			gnbLayerTreeDic.Add(GNBLayerMode.Option_Sound, new GNBLayerInfo(typeof(UIMenuOption), "ui_option_sound", GNBLayerMode.Menu_Option));
			gnbLayerTreeDic.Add(GNBLayerMode.Option_Production, new GNBLayerInfo(typeof(UIMenuOption), "ui_option_production", GNBLayerMode.Menu_Option));
			gnbLayerTreeDic.Add(GNBLayerMode.Option_Game, new GNBLayerInfo(typeof(UIMenuOption), "ui_option_game", GNBLayerMode.Menu_Option));
			gnbLayerTreeDic.Add(GNBLayerMode.Menu_DataBackup, new GNBLayerInfo(typeof(UIMenuDataBackup), "ui_menu_databackup", GNBLayerMode.GNB_Menu));
			gnbLayerTreeDic.Add(GNBLayerMode.Menu_Backup, new GNBLayerInfo(typeof(UIDataBackup), "ui_databackup", GNBLayerMode.Menu_DataBackup));
			gnbLayerTreeDic.Add(GNBLayerMode.Menu_Etc, new GNBLayerInfo(typeof(UIMenuEtc), "ui_menu_etc", GNBLayerMode.GNB_Menu));

			gnbLayerTreeDic.Add(GNBLayerMode.Menu_UserInfo, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_menu_userinfo", GNBLayerMode.GNB_Menu));
			gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Battle_Record, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_battle_record", GNBLayerMode.Menu_UserInfo));
			gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Profile, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_profile", GNBLayerMode.Menu_UserInfo));
			gnbLayerTreeDic.Add(GNBLayerMode.UserInfo_Purchase_Info, new GNBLayerInfo(typeof(UIMenuUserInfo), "ui_userinfo_purchase_info", GNBLayerMode.Menu_UserInfo));

			gnbLayerTreeDic.Add(GNBLayerMode.Friend_Invite,        new GNBLayerInfo(typeof(UIFriendInvite),        "ui_friend_invite",        GNBLayerMode.GNB_Friend));
			gnbLayerTreeDic.Add(GNBLayerMode.FackBook_Invite,      new GNBLayerInfo(typeof(UIFriendInvite),        "ui_facebook_invite",      GNBLayerMode.Friend_Invite));
			gnbLayerTreeDic.Add(GNBLayerMode.SMS_Invite,           new GNBLayerInfo(typeof(UIFriendInvite),        "ui_sms_invite",           GNBLayerMode.Friend_Invite));
			gnbLayerTreeDic.Add(GNBLayerMode.Email_Invite,         new GNBLayerInfo(typeof(UIFriendInvite),        "ui_email_invite",         GNBLayerMode.Friend_Invite));
			gnbLayerTreeDic.Add(GNBLayerMode.Friend_Search,        new GNBLayerInfo(typeof(UIFriendSearch),        "ui_friend_search",        GNBLayerMode.GNB_Friend));
			gnbLayerTreeDic.Add(GNBLayerMode.Friend_List,          new GNBLayerInfo(typeof(UIFriendList),          "ui_friend_list",          GNBLayerMode.GNB_Friend));
			gnbLayerTreeDic.Add(GNBLayerMode.Friend_Request_List,  new GNBLayerInfo(typeof(UIFriendRequestList),  "ui_friend_request_list",  GNBLayerMode.GNB_Friend));

			// Requests every entry's prefab once up front. It builds the path the same way
			// LayerLoad does, so the same resource paths are asked for later.
			foreach(var item in gnbLayerTreeDic)
			{
				string path = "prefabs/GNB/" + item.Value.prefabName;
				ResourceHelper.LoadPrefab(path);
			}
		}
	}

	/// <summary>
	/// Returns null for any mode with no entry, including GNB_None. It relies on LayerInfoLoad
	/// having built the table.
	/// </summary>
	public static GNBLayerInfo GetLayerInfo(GNBLayerMode layer)
	{
		if(gnbLayerTreeDic.ContainsKey(layer))
		{
			return gnbLayerTreeDic[layer];
		}
		return null;
	}

	/// <summary>
	/// Returns GNB_None both for top-level modes and for modes with no entry.
	/// </summary>
	public static GNBLayerMode LayerParent(GNBLayerMode layer)
	{
		var info = GetLayerInfo(layer);
		if(info != null)
		{
			return info.parentLayer;
		}
		return GNBLayerMode.GNB_None;
	}

	/// <summary>
	/// Follows parent links until the parent is GNB_None. For example, Quest_Team goes to
	/// Quest_Helper, then Quest_Stage, Quest_Act, GamePlay_Mode_Select and GNB_Main, whose parent
	/// is GNB_None, so the result is GNB_Main. A mode with no entry returns itself. A cycle of
	/// parents would never end the loop.
	/// </summary>
	public static GNBLayerMode LayerRoot(GNBLayerMode layer)
	{
		GNBLayerMode result = layer;
		while(true)
		{
			GNBLayerMode parent = LayerParent(result);
			if(parent == GNBLayerMode.GNB_None)
			{
				break;
			}
			result = parent;
		}
		return result;
	}

	/// <summary>
	/// Returns a new layer instance with its mode and info set, or null if the mode has no entry or
	/// its prefab does not load.
	/// </summary>
	public static UIGNBLayer LayerLoad(GNBLayerMode layerMode)
	{
		var info = GetLayerInfo(layerMode);
		if(info != null)
		{
			string path = "prefabs/GNB/" + info.prefabName;
			var asset = ResourceHelper.LoadPrefab(path);
			if(asset != null)
			{
				// Each loaded layer gets its own new NGUI hierarchy, and the prefab is made a
				// child of it.
				var panel = NGUITools.CreateUI(false, 8);

				GameObject goLayer = NGUITools.AddChild(panel.gameObject, asset);
				// Names the instance after the prefab, so it does not carry Unity's clone suffix.
				goLayer.name = asset.name;
				// Gets the component by the table's type, not a fixed type, and adds it when
				// missing. This is what lets one prefab serve several layer classes. The cast
				// requires the type to derive from UIGNBLayer.
				UIGNBLayer gnbLayer = (UIGNBLayer)goLayer.GetComponent(info.gnbLayerType);
				if(gnbLayer == null) gnbLayer = (UIGNBLayer)goLayer.AddComponent(info.gnbLayerType);
				// The mode and info are assigned only after the component exists. OnGNBLayerBack
				// depends on the mode to find the parent.
				gnbLayer.gnbLayerMode = layerMode;
				gnbLayer.gnbLayerInfo = info;
				return gnbLayer;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs the subclass teardown hook first, then destroys the layer's GameObject. Unity carries
	/// out the Destroy at the end of the frame.
	/// </summary>
	public static void UnLoadLayer(UIGNBLayer gnbLayer)
	{
		gnbLayer.OnGNBLayerDestroy();
		GameObject.Destroy(gnbLayer.gameObject);
	}
	#endregion
}

/// <summary>
/// One table entry: which component to use, which prefab under prefabs/GNB to load, and which mode
/// the back action returns to.
/// </summary>
public class GNBLayerInfo
{
	/// <summary>
	/// Must be UIGNBLayer or a subclass, because LayerLoad casts the component to UIGNBLayer.
	/// </summary>
	public Type						gnbLayerType;
	public string					prefabName;
	/// <summary>
	/// GNB_None marks a top-level tab and ends LayerRoot's walk.
	/// </summary>
	public GNBLayerMode				parentLayer;

	public GNBLayerInfo(Type gnbLayerType, string prefabName, GNBLayerMode parentLayer)
	{
		this.gnbLayerType = gnbLayerType;
		this.prefabName = prefabName;
		this.parentLayer = parentLayer;
	}
	
}
