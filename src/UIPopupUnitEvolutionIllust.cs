/*
 * Shows the result of a unit evolution: a full white cover fades out over the popup, and only
 * after that can a click anywhere on the popup close it. The caller fills the name, description,
 * grade sprite, grade background and illustration through SetUserCharacter, which also plays a
 * random upgrade voice when there is one. SetUserCharacter needs OnAwake to have cached the
 * widgets first.
 */
using UnityEngine;
using System.Collections;

public class UIPopupUnitEvolutionIllust : UIPopupBase 
{
	private UILabel		ui_unit_name;
	private UILabel		ui_unit_desc;
	private UISprite	ui_unit_grade;
	private UIWidgetAlpha White_dot;
	private UITexture	ui_illust;
	private Transform	ui_bg;
	
	private Transform trans;

    protected override void OnAwake()
    {
        trans = transform;

        ui_unit_name = trans.FindChild("ui_box/ui_name").GetComponent<UILabel>();
        ui_unit_desc = trans.FindChild("ui_box/ui_desc").GetComponent<UILabel>();
        ui_unit_grade = trans.FindChild("ui_box/ui_grade").GetComponent<UISprite>();
		White_dot = trans.FindChild("white_dot").GetComponent<UIWidgetAlpha>();
		White_dot.alpha = 1;
		ui_illust = trans.FindChild("ui_illust").GetComponent<UITexture>();
		ui_bg = trans.FindChild("ui_bg");
    }

    protected override void OnStart()
    {
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_EVOLUTION_RESULT);

		StartCoroutine(WhiteOut());
    }

	/// <summary>
	/// Each pass waits 0.01 s, lowers alpha by 0.01 and restarts itself, so from 1 the fade takes
	/// roughly 100 passes. The close trigger is added only when alpha is no longer above 0.
	/// </summary>
	IEnumerator WhiteOut()
	{
		yield return new WaitForSeconds(0.01f);
		
		White_dot.alpha -= 0.01f;
		if(White_dot.alpha > 0)	StartCoroutine(WhiteOut());
		else
		{
			UIEventTrigger closeBtn = trans.gameObject.AddComponent<UIEventTrigger>();
			closeBtn.onClick.Add(new EventDelegate(OnClickClose));
		}
	}
	
	public void SetUserCharacter(UserCharacter afterunit)
	{
		if(afterunit != null)
		{
			ui_unit_name.text = afterunit.name;
			ui_unit_desc.text = afterunit.Origin.info;
			ui_unit_grade.spriteName = SpriteNameHelper.GetGradeNameBig(afterunit.grade);
			ui_unit_grade.MakePixelPerfect();
			ui_unit_grade.transform.localScale = new Vector3(0.6f, 0.6f);

			// Every background child is hidden so that only the one named after the lowercased
			// grade shows. That child must exist.
			for(int i = 0 ; i < ui_bg.childCount ; i++)
			{
				ui_bg.GetChild(i).gameObject.SetActive(false);
			}
			ui_bg.FindChild(afterunit.grade.ToString().ToLower()).gameObject.SetActive(true);
			
			Texture texture = ResourceHelper.LoadCharacterImage(afterunit.resImage);
			if(texture != null)
			{
				ui_illust.mainTexture = ResourceHelper.LoadCharacterImage(afterunit.resImage);
			}
			else
			{
				ui_illust.mainTexture = null;
			}

			string s_voice = afterunit.soundData.GetRandomUpgradeSound();
			if( s_voice != null )
				FGSoundManager.Instance.PlayOneChanel( s_voice );
		}
	}

    void OnClickClose()
    {
        OnPopupOk();
    }
}
