/*
 * Shows one area entry as a clickable tile. Assigning AreaInfo fills a texture and two labels from
 * the data, or blanks all three when given null. A click passes the tile itself to whoever set
 * onClickItem. Awake must run before AreaInfo is set, because the setter writes to the child
 * widgets that Awake looks up.
 */
using UnityEngine;

//
//Act 이미지 컨트롤
//
public class UIActImage : MonoBehaviour 
{
	/// <summary>
	/// Receives this tile when it is clicked; while it is null, clicks do nothing.
	/// </summary>
	public System.Action<UIActImage>	onClickItem;
	private UITexture			ui_image;
	private UILabel 			ui_act_number;
	private UILabel 			ui_act_name;
	
	[SerializeField]
	private ExAreaData         areaInfo        = null;      //Act 정보
	
	public ExAreaData AreaInfo
	{
		get { return areaInfo; }
		set {
			areaInfo = value;
			if( areaInfo == null )
			{
				ui_image.mainTexture	= null;
				ui_act_number.text		= null;
				ui_act_name.text		= null;
			}
			else
			{
				ui_image.mainTexture	= ResourceHelper.LoadStageImage(areaInfo.image);

				ui_act_number.text		= string.Format("Act {0}",areaInfo.no);
				ui_act_name.text		= areaInfo.name;
			}
		}
	}
	
	//--------------------------------------------------------------------------
	private void Awake() 
	{
		Transform transform		= base.transform;		
		ui_image				= transform.FindChild("ui_image").GetComponent<UITexture>();
		ui_act_number			= transform.FindChild("ui_act_number").GetComponent<UILabel>();
		ui_act_name				= transform.FindChild("ui_act_name").GetComponent<UILabel>();
	}
	
	//--------------------------------------------------------------------------
	private void OnClick()
	{
		if( onClickItem == null )
		{
			return;
		}
		onClickItem(this);

	}
}
