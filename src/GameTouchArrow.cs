/*
 * Draws the touch indicator around a unit: an arrow sprite that turns and stretches to follow the
 * drag, plus rings that pulse outward in a loop. SetTarget moves the indicator to a unit and picks
 * sprite and colour from its attack type. Ready shows the indicator and starts the staggered ring
 * pulses. End finishes and clears them and hides everything. Each LateUpdate pulls the arrow back
 * along its own line so that its tip never goes past any wall segment found under the "Walls"
 * object at Awake.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class GameTouchArrow : MonoBehaviour {

	public SpriteRenderer mainArrowSprite;
	public Sprite[] arrowSprite;
	public Color[] color;

	public GameObject touchRing01;
	public GameObject[] touchRing;

	public GameObject arrowPoint;
	public bool IsReady;
	/// <summary>
	/// One looping sequence per touch ring, found by ring index.
	/// </summary>
	public Sequence[] tweener = new Sequence[3];
	public AttackType attackType;
	public Wall[] walls;

	private Unit target;
	private Vector3 direction = Vector3.zero;
	private Tweener t1;

	private void Awake(){
		// The child named "object" marks the arrow tip that is checked against walls.
		arrowPoint = mainArrowSprite.gameObject.FindChildGameObject ("object");
		// Needs an object named "Walls" in the scene, and each of its children must carry a Wall
		// component.
		GameObject wallsRoot = GameObject.Find ("Walls");
		walls = new Wall[wallsRoot.transform.childCount];
		// One array slot per Wall child of the "Walls" object.
		for (int i = 0; i < wallsRoot.transform.childCount; i++) {
			walls[i] = wallsRoot.transform.GetChild(i).GetComponent<Wall>();
		}
	}

	private void LateUpdate(){
		// The sprite starts from its unmoved place every frame, so wall corrections do not add up
		// across frames.
		mainArrowSprite.transform.localPosition = Vector3.zero;
		for (int i = 0; i < walls.Length; i++) {
			Vector3 point;
			if(GetCrossPoint(walls[i].p1,walls[i].p2,transform.position,arrowPoint.transform.position,out point)){
				// Moves the sprite back by how far the tip has gone past the crossing point. The
				// tip is a child of the sprite, so the next wall is tested against the tip after
				// this move.
				mainArrowSprite.transform.position -= (arrowPoint.transform.position - point);
			} 
		}
	}

	/// <summary>
	/// Intersects segment a1–a2 with segment b1–b2 using only x and y; r is the fraction along a
	/// and s the fraction along b. Example: a from (0,0) to (2,0) and b from (1,-1) to (1,1) give
	/// div 4, num1 2 and num2 2, so r = s = 0.5 and the point is (1,0). point.z stays 0.
	/// </summary>
	private bool GetCrossPoint(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out Vector3 point){


		point = Vector3.zero;
		float r, s;
		float div = (b2.y - b1.y) * (a2.x - a1.x) - (b2.x - b1.x) * (a2.y - a1.y);
		if (div == 0.0f) { return false; } // 직선이 평행한 경우
		
		float num1 = (b2.x - b1.x) * (a1.y - b1.y) - (b2.y - b1.y) * (a1.x - b1.x);
		float num2 = (a2.x - a1.x) * (a1.y - b1.y) - (a2.y - a1.y) * (a1.x - b1.x);
		
		r = num1 / div;
		s = num2 / div;
		if (r < 0.0f || r > 1.0f || s < 0.0f || s > 1.0f) { return false; } // 맞닿지 않은 경우
		
		if (num1 == 0f && num2 == 0f) { return false; } // 평행하고 겹치는 경우
		
		point.x = a1.x + r * (a2.x - a1.x);
		point.y = a1.y + r * (a2.y - a1.y);
						
		return true;
		
	}

	public void SetTarget(Unit target){
		this.target = target;
		SetType (target.attackType);
		transform.position = target.CenterPosition;
	}

	public void SetType(AttackType type){
		attackType = type;
		// Attack type values start at 1, so type 1 uses slot 0 of the sprite and colour arrays.
		mainArrowSprite.sprite = arrowSprite [(int)attackType - 1];
		Color c = color [(int)attackType - 1];
		touchRing01.GetComponent<SpriteRenderer> ().material.color = new Color (c.r, c.g, c.b, 1f);
		for (int i = 0; i < touchRing.Length; i++) {
			touchRing[i].GetComponent<SpriteRenderer>().material.color = new Color (c.r, c.g, c.b, 1f);
		}
	}

	public void Ready(){
		IsReady = true;
		gameObject.SetActive (true);
		SetActiveArrow (false);
		StartCoroutine(StartTween ());
		
	}

	public void End(){
		IsReady = false;
		StopCoroutine(StartTween ());
		for (int i = 0; i < touchRing.Length; i++) {
			if(tweener[i] != null){
				tweener[i].Complete();
				tweener[i].Kill();
				tweener[i] = null;
			}
		}
		SetActiveArrow (false);
		gameObject.SetActive (false);
		
	}

	private IEnumerator StartTween(){
		Color c =  color [(int)attackType - 1];
		for (int i = 0; i < touchRing.Length; i++) {
			touchRing[i].transform.SetLocalScale(0f,0f,0f);
			touchRing[i].transform.GetComponent<SpriteRenderer>().material.color = new Color (c.r, c.g, c.b, 1f);
		}
		for (int i = 0; i < touchRing.Length; i++) {
			if(tweener[i] == null){
				// Loops(-1) repeats the sequence with no end. Each loop scales the ring from 0 to
				// 1.3 over 3 seconds and fades it to alpha 0 at the same time.
				Sequence s = new Sequence (new SequenceParms().Loops(-1,LoopType.Restart));
				s.Append(HOTween.To (touchRing[i].transform,3f,new TweenParms().Prop("localScale", new Vector3(1.3f,1.3f,1f))));
				s.Insert(0f,HOTween.To (touchRing[i].GetComponent<SpriteRenderer>().material,3f,new TweenParms().Prop("color", new Color(c.r, c.g, c.b, 0f))));
				tweener[i] = s;
				s.Play ();
				// Rings start one second apart, which staggers the pulses. A slot that already
				// holds a sequence is skipped and adds no wait.
				yield return new WaitForSeconds(1f);
				
			}
			
		}
	}

	public void SetActiveArrow(bool value){
		mainArrowSprite.gameObject.SetActive (value);
	}

	public void SetTouchArrowDirection(Vector3 direction){
		this.direction = direction;
		this.direction.Normalize ();
		mainArrowSprite.transform.rotation = Quaternion.FromToRotation (Vector3.up, direction);
	}

	public void SetTouchArrowDirectionLerp(Vector3 direction){
		if (t1 != null) {
			// Completing the previous turn first makes the arrow jump to that earlier target
			// before the new 0.5 second turn starts.
			t1.Complete ();
		}
		t1 = HOTween.To (mainArrowSprite.transform, 0.5f, new TweenParms().Prop("rotation", Quaternion.FromToRotation (Vector3.up, direction)));
		t1.id = "unit_arrow_tween";

	}

	public void SetTouchArrowScale(float value){
		// Example: value 2 gives 1.2 after scaling and clamping, so the arrow's x becomes 0.8 +
		// 0.24 = 1.04 and its y becomes 1.2.
		float val = value * 0.6f;
		val = Mathf.Clamp (val, 0.5f, 1.5f);
		mainArrowSprite.transform.localScale = new Vector3 (0.8f + val*0.2f, val, 1f);
		
	}
}
