/*
 * Shows a skill's area as one of three child outlines (circle, straight or cross), scaled and
 * turned to match the scope type. Callers set the type, size and position first and then call
 * Show. Show hides every outline before it turns on the one for the current type, so only one is
 * ever visible.
 */
using UnityEngine;

public class GameSkillArea : MonoBehaviour {

	//바운더리
	public GameObject circle;
	public GameObject straight;
	public GameObject cross;
	public SkillScopeType type;
	public float size;
	/// <summary>
	/// Base sizes per outline: index 0 for circle, 1 for straight and 2 for cross.
	/// </summary>
	public float[] defaultSize;

	public void SetSkillScopType(SkillScopeType value){
		type = value;
	}

	public void SetSize(float value){
		size = value;
	}

	public void SetPosition(Vector3 position){
		transform.position = position;
	}

	public void Show(){
		Hide ();
		if (type == SkillScopeType.CIRCLE) {
			circle.SetActive(true);
			// Scale is the wanted size over the outline's base size: size 3 with a base of 1.5
			// gives scale 2 on x and y.
			float reSize = size / defaultSize [0];
			circle.transform.SetLocalScale (reSize, reSize, 1f);

		}else if(type == SkillScopeType.RECT_HORIZONTAL){
			straight.SetActive(true);
			straight.transform.Rotate(Vector3.zero);
			// Horizontal resets the straight outline to no rotation, so a turn left from an
			// earlier vertical display is cleared.
			straight.transform.localRotation = Quaternion.Euler(Vector3.zero);
			float reSize = size / defaultSize [1];
			straight.transform.SetLocalScale (reSize, reSize, 1f);

		}else if(type == SkillScopeType.RECT_VERTICAL){
			straight.SetActive(true);
			// Vertical reuses the straight outline, turned 90 degrees about z.
			straight.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,90f));
			float reSize = size / defaultSize [1];
			straight.transform.SetLocalScale (reSize, reSize, 1f);

		}else if(type == SkillScopeType.CROSS){
			cross.SetActive(true);
			cross.transform.Rotate(Vector3.zero);
			cross.transform.localRotation = Quaternion.Euler(Vector3.zero);
			float reSize = size / defaultSize [2];
			cross.transform.SetLocalScale (reSize, reSize, 1f);

		}else if(type == SkillScopeType.SALTIRE){
			cross.SetActive(true);
			// Saltire reuses the cross outline, turned 45 degrees about z.
			cross.transform.localRotation = Quaternion.Euler(new Vector3(0f,0f,45f));
			float reSize = size / defaultSize [2];
			cross.transform.SetLocalScale (reSize, reSize, 1f);
		}
	}

	public void Hide(){
		circle.SetActive (false);
		straight.SetActive (false);
		cross.SetActive(false);
	}
	
}
