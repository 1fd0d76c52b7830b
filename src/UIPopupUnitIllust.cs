/*
 * Shows a unit's illustration, name, grade sprite and bold description in a popup. The close
 * button and a background click both close it with a button sound. Assigning userCharacter stores
 * the unit and refreshes the widgets at once, so it must come after OnAwake has cached them.
 * Assigning null clears only the illustration and leaves the labels as they were.
 */
using UnityEngine;

public class UIPopupUnitIllust : UIPopupBase 
{
    public enum TouchState
    {
        None,
        Drag,
        Multi,
        Zoom
    }

    UIPanel ui_panel_image;
    UITexture ui_image;
    UILabel ui_desc;
    UILabel ui_name;
    UISprite ui_grade;

    UserCharacter userCharacterData = null;
	
	public UserCharacter	userCharacter
	{
		get
		{
			return userCharacterData;
		}

		set
		{
			userCharacterData = value;
			ApplyData();
		}
	}
	
    protected override void OnAwake()
    {
        Transform trans = transform;

        ui_panel_image = trans.FindChild("panel_image").GetComponent<UIPanel>();
        ui_image = trans.FindChild("panel_image/ui_image").GetComponent<UITexture>();
        ui_desc = trans.FindChild("panel_image/ui_desc").GetComponent<UILabel>();
        ui_name = trans.FindChild("panel_image/ui_name").GetComponent<UILabel>();
        ui_grade = trans.FindChild("panel_image/ui_grade").GetComponent<UISprite>();

        UIButton btn_close = trans.FindChild("panel_image/btn_close").GetComponent<UIButton>();
        btn_close.onClick.Add(new EventDelegate(OnClickClose));
    }

    protected override void OnStart()
    {
        // The background click goes through the same close path as the close button.
        onClickBackground = OnClickClose;
    }

    void ApplyData()
    {
		if(userCharacterData == null)
		{
			ui_image.mainTexture = null;
			return;
		}

        // NGUI reads the [b] prefix as markup that bolds the description.
        ui_desc.text = string.Format("[b]{0}", userCharacter.Origin.info);
		ui_image.mainTexture = ResourceHelper.LoadCharacterImage(userCharacter.resImage);
        ui_name.text = userCharacter.Origin.name;
        ui_grade.spriteName = SpriteNameHelper.GetGradeNameBig(userCharacter.grade);
    }

    void OnClickClose()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        OnPopupOk();
    }
}
