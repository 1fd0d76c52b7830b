/*
 * Shows a unit whose level limit was raised: illustration, level, current max level, description,
 * stat gauges and a row of upgrade stars. SetUsercharacter only stores the unit, and Start fills
 * the widgets, so it must be called before Start. The newest upgrade's star is shown off first and
 * lit after 1.5 s with an effect.
 */
using UnityEngine;
using System.Collections;

public class UIPopupUnitOverLevelIllust : UIPopupBase {

	UnityEngine.GameObject	star;

	private UserCharacter overUnit;

	UITexture ui_illust;
	UILabel next_level;
	UILabel max_level;
	UILabel unit_description;
	UIGrid grid;
	UIMainStatGage statGage;

	void Awake () 
	{

		Transform trans = transform;
		ui_illust = trans.FindChild("ui_illust").GetComponent<UITexture>();
		next_level = trans.FindChild("next_level").GetComponent<UILabel>();
		max_level = trans.FindChild("max_level").GetComponent<UILabel>();
		unit_description = trans.FindChild("unit_description").GetComponent<UILabel>();
		statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
		grid = trans.FindChild("overlevel/grid").GetComponent<UIGrid>();
		star = trans.FindChild("star").gameObject;
	}
	
	// Use this for initialization
	void Start () {
		InitData();
	}
	
	void InitData()
	{

		ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(overUnit.resImage);
		next_level.text = overUnit.level.ToString();
		max_level.text = overUnit.GetCurrentMaxLevel().ToString();
		unit_description.text = overUnit.info;
		statGage.SetUserCharacter(overUnit,false);

		// There is one star per grade step above 1: a grade that casts to 4 gives stars 0 to 2.
		// Star i is on when level_upgrade is above i, so level_upgrade 2 lights stars 0 and 1.
		for(int i = 0;i < (int)overUnit.grade - 1; i++)
		{
			UISprite eff_spr =  (UISprite)NGUITools.AddChild(grid.gameObject,star).GetComponent<UISprite>();
			switch(i)
			{
			case 0 : 
				if(overUnit.level_upgrade > 0) eff_spr.spriteName = "star_on_45";
				else		 eff_spr.spriteName = "star_off_45";
				break;
			case 1 : 
				if(overUnit.level_upgrade > 1) eff_spr.spriteName = "star_on_60";
				else		 eff_spr.spriteName = "star_off_60";
				break;
			case 2 : 
				if(overUnit.level_upgrade == 3) eff_spr.spriteName = "star_on_75";
				else		 eff_spr.spriteName = "star_off_75";
				break;
			}
			// The star at index level_upgrade - 1 is set back to off, and Eff_Star lights it
			// later. With level_upgrade 0 no star matches.
			if(i ==  (overUnit.level_upgrade  - 1) )
			{
				eff_spr.spriteName = eff_spr.spriteName.Replace("on","off");
				StartCoroutine(Eff_Star(eff_spr));
			}
			eff_spr.MakePixelPerfect ();
			
		}
		// The template is hidden after cloning so it does not show itself. Reposition then lays
		// out the clones.
		star.SetActive(false);
		grid.Reposition();

		string s_voice = overUnit.soundData.GetRandomUpgradeSound();
		if( s_voice != null )
			FGSoundManager.Instance.PlayOneChanel( s_voice );
	}

	public void SetUsercharacter(UserCharacter usercharacter)
	{
		overUnit = usercharacter;

	}
	IEnumerator Eff_Star(UISprite eff_icon)
	{

		yield return new WaitForSeconds(1.5f);
		UnityEngine.GameObject eff = NGUITools.AddChild(eff_icon.gameObject,ResourceHelper.LoadPrefab("UI/ef_result_overlimit_star")).gameObject;
		
		switch(overUnit.level_upgrade)
		{
		case 1 : 
			eff_icon.spriteName = "star_on_45";
			break;
		case 2 : 
			eff_icon.spriteName = "star_on_60";
			break;
		case 3 : 
			eff_icon.spriteName = "star_on_75";
			break;
		}
		eff_icon.MakePixelPerfect ();
	}
	void OnClick()
	{
		OnPopupOk();
	}
}
