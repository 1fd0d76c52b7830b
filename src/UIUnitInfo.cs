/*
 * Fills a unit information panel from one UserCharacter. Assigning userCharacter calls ApplyData.
 * ApplyData passes the character to the unit slot and stat gauge set up in Awake, then fills in
 * the active skill, stats, three ability rows and the ultimate skill. Widgets are found by child
 * path, and data comes from the DataManager singleton. Awake must run before any assignment,
 * because ApplyData uses the slot, gauge, root transform and data manager that Awake stores. A tap
 * or a long press on the slot opens the unit detail popup.
 */
using UnityEngine;

public class UIUnitInfo : MonoBehaviour {
	private Transform		transRoot;
	private UIUnitSlot 		ui_unit_slot;
	private UIMainStatGage	ui_stat_gage;
	
	private DataManager 	dataManager;
	
	private UserCharacter	userCharacterData;
	public  UserCharacter 	userCharacter {
		get { return userCharacterData; }
		set {
			userCharacterData = value;
			ApplyData ();
		}
	}
	
	void Awake ()
	{
		dataManager = Singleton<DataManager>.Instance;
		transRoot   = transform;
		// AddUnitSlot creates a new slot instance under the "ui_unit_slot" child, so each Awake
		// adds one slot.
		ui_unit_slot = UIUnitSlot.AddUnitSlot (transRoot.FindChild ("ui_unit_slot"));
		ui_unit_slot.onClick     = OnClickUnitDetail;
		// A long press and a normal tap take the same path, so both open the detail popup.
		ui_unit_slot.onLongClick = OnClickUnitDetail; 

		ui_stat_gage = transRoot.FindChild ("ui_stat_gage").GetComponent<UIMainStatGage>();

	}

	private void OnClickUnitDetail (UIUnitSlot item)
	{
		// The touch sound plays before the null check, so it plays even when item is null.
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		if (item == null) {
			return;		
		}
		item.ShowUnitDetail ();
	}
	
	private void ApplyData ()
	{
		// A null character leaves the panel's previous contents as they were; nothing is cleared.
		if (userCharacterData == null) {
			return;
		}
		
		// The slot gets the character first because SetStatInfo reads the attack type back from
		// ui_unit_slot.userCharacter.
		ui_unit_slot.SetUserCharacter (userCharacterData);
		ui_stat_gage.SetUserCharacter (userCharacterData);
		
		SetActiveSkill 		   ();
		SetStatInfo 		   ();
		SetUnitAbilitySkill	   ();
		SetUnitUltimateSkill   ();
	}
	
	// 팀 초기화
	private void SetTeamInfo()
	{
		ExTeamData teamData = dataManager.GetTeamDataById(userCharacter.teamId);
		if(teamData != null)
		{
			// 이름.
			UILabel lb_team_name = transRoot.FindChild ("ui_teaminfo/team_name").GetComponent<UILabel>();
			lb_team_name.text = teamData.name;
			
			// 로고.
			UITexture tx_emblem =  transRoot.FindChild("ui_teaminfo/emblem").GetComponent<UITexture>();
			// The team id is padded to four digits, so id 7 loads "emblem_0007".
			tx_emblem.mainTexture = ResourceHelper.LoadEmblemImage(string.Format("emblem_{0:0000}", userCharacter.teamId));
		}
	}

	// 엑티브 정보 초기화
	private void SetActiveSkill()
	{
		ExActiveSkill activeSkillData = dataManager.GetExportActiveSkill(userCharacter.skillActive);
		// If the lookup returns null, the skill name label keeps its earlier text.
		if(activeSkillData != null)
		{
			// 이름.
			UILabel lb_skill_name = transRoot.FindChild ("ui_active/skill_name").GetComponent<UILabel>();
			lb_skill_name.text = activeSkillData.SkillName;
		}
	}
	
	// 스테이터스 평가 초기화
	private void SetStatInfo()
	{
		SetUnitOverLevel ();
		
		// 공격 타입.
		UISprite sp_atk_type = transRoot.FindChild ("ui_stats/ui_atk_type").GetComponent<UISprite>();
		sp_atk_type.spriteName = ui_unit_slot.userCharacter.GetAttackTypeImgName();
		
		// 적용 가능 최대 레벨. 
		UILabel lb_max_level = transRoot.FindChild ("ui_stats/ui_max_level").GetComponent<UILabel>();
		// Shows the level cap that applies to the character now.
		lb_max_level.text = userCharacterData.GetCurrentMaxLevel().ToString();
		
		// 직업 클래스
		UILabel lb_job_name  = transRoot.FindChild ("job_name").GetComponent<UILabel>();
		// The job's ToString result is lower-cased to build the text key, so a job that prints as
		// Tank looks up "text_tank".
		lb_job_name.text = dataManager.GetGameText(string.Format("text_{0}", userCharacter.job.ToString().ToLower()));
	}
	
	// 오버 레벨
	private void SetUnitOverLevel ()
	{
		// 현재 레벨 강화 정도.
		int current_level = userCharacterData.level_upgrade;
		// Stars at or above this count are hidden.
		int max_count = userCharacter.GetUpgradeLevelCountMax();
		
		// Passing true includes inactive children, so stars hidden by an earlier call can be found
		// and shown again.
		UISprite[] sp_over_levels = transRoot.FindChild("ui_stats/ui_over_level").GetComponentsInChildren<UISprite>(true);
		for (int i = 0; i < sp_over_levels.Length; i++) {
			// Example: level_upgrade 2 and max_count 4 with five sprites. Stars 0 and 1 are lit,
			// stars 2 and 3 show an empty sprite, and star 4 is hidden.
			if (i < current_level) {
				sp_over_levels[i].spriteName = "star_on";
			} else if (transRoot.name == "ui_unit_info_violet") {
				sp_over_levels[i].spriteName = "star_r";
			} else {
				sp_over_levels[i].spriteName = "star_default";
			}
			sp_over_levels[i].MakePixelPerfect();
			sp_over_levels[i].gameObject.SetActive(i < max_count);
		}
	}
	
	// 유니크 어빌리티
	private void SetUnitAbilitySkill ()
	{
		// There are always exactly three ability rows, from ui_ability1 to ui_ability3.
		for (int i = 1; i <= 3; i++) {
			UILabel skill_name = transRoot.FindChild ("ui_ability" + i + "/skill_name").GetComponent<UILabel>();
			UILabel skill_desc = transRoot.FindChild ("ui_ability" + i + "/skill_des").GetComponent<UILabel>();
			
			int skillId = 0;
			switch(i)
			{
			case 1 : skillId = userCharacter.skillAbility1; break;
			case 2 : skillId = userCharacter.skillAbility2; break;
			case 3 : skillId = userCharacter.skillAbility3; break;
			}
			
			// A skill id of 0 means an empty ability slot.
			if(skillId!=0) 
			{
				ExportSkillData skillData = Singleton<DataManager>.Instance.GetExportAbilitySkill(skillId);
				if(skillData != null)
				{
					skill_name.text = skillData.SkillName;
					skill_desc.text = skillData.SkillDescription;
				}
				else 
				{
					// Only the name is replaced with "---". The description label keeps whatever
					// text it had before.
					skill_name.text = "---";
				}
			}else{
				skill_name.text = "---";
			}
		}
	}
	
	// 유니크 얼티밋 스킬	
	private void SetUnitUltimateSkill ()
	{
		UILabel skill_name  	= transRoot.FindChild ("ui_ultimate/skill_name").GetComponent<UILabel>();
		UILabel skill_level 	= transRoot.FindChild ("ui_ultimate/level")	   .GetComponent<UILabel>();
		UILabel skill_desc  	= transRoot.FindChild ("ui_ultimate/skill_desc").GetComponent<UILabel>();
		UISprite skill_icon 	= transRoot.FindChild ("ui_ultimate/skill_icon").GetComponent<UISprite>();
		
		// The ultimate level is clamped to 1–5 before the lookup, so 0 reads level 1 and 7 reads
		// level 5.
		ExUltimateSkill ultimateSkillData = dataManager.GetExportUltimateSkillData (userCharacter.skillUltimate, Mathf.Clamp(userCharacter.ultimate_level, 1, 5));
		if(ultimateSkillData != null)
		{
			skill_name.enabled  = true;
			skill_level.enabled = true;
			skill_desc.enabled  = true;

			skill_name.text  = ultimateSkillData.SkillName;
			skill_level.text = string.Format("Lv {0}", ultimateSkillData.Level);
			skill_desc.text  = ultimateSkillData.SkillDescription;
			skill_icon.spriteName = ultimateSkillData.SkillInfo.IconName;
		}
		else
		{
			// Only the three labels are hidden. The icon stays enabled and keeps its previous
			// sprite.
			skill_name.enabled  = false;
			skill_level.enabled = false;
			skill_desc.enabled  = false;
		}
	}
	
	// 더블 클로징 스킬
	private void SetUnitDoubleClosingSkill ()
	{
	}
}
