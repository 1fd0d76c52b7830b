/*
 * Shared static helpers for battle code. The class holds a UI root and the world and UI cameras,
 * which must be set through the setters before worldToUIPoint is used. It also decides element
 * match-ups and works out slingshot and skill damage, element bit-mask tests and grade tiers. Both
 * damage methods are coroutines that hand their result to a callback before their single yield.
 */
using UnityEngine;
using System.Collections;
using System;

public static class GameUtil {

	private static UIRoot uiRoot;
	private static Camera worldCamera;
	private static Camera uiCamera;
	
	public static UIRoot GetUIRoot(){
		return uiRoot;		
	}
	
	public static void SetUIRoot(UIRoot root){
		uiRoot = root;
	}

	public static void SetWorldCamera(Camera cam){
		worldCamera = cam;
	}

	public static void SetUICamera(Camera cam){
		uiCamera = cam;
	}

	/// <summary>
	/// Example: a user position of (10,0,0) becomes (0.62, 0.5, 0).
	/// </summary>
	public static Vector3 UserPositionToGamePosition(Vector3 userPosition){

		//경기장 캐릭터 스케일 0.062f
		Vector3 position = (userPosition) * 0.062f + new Vector3(0,0.5f,0);
		return position;
	}

	/// <summary>
	/// Converts the position for the given worldCamera to UI position.
	/// World 카메라의 좌표를 UI 좌표로 변경,Widget 이동시에 사용
	/// </summary>
	/// <param name="worldPoint">World point.worldcamera 좌표의 point</param>
	public static Vector3 worldToUIPoint(Vector3 worldPoint)
	{
		// Viewport coordinates run from 0 to 1 on either camera, so they act as the bridge from
		// the world camera to the UI camera.
		Vector3 viewportPoint = worldCamera.WorldToViewportPoint(worldPoint);
		
		Vector3 finalPoint = uiCamera.ViewportToWorldPoint(viewportPoint);
		finalPoint.SetZ (0f);
		return finalPoint;
	}
	
	/// <summary>
	/// Fire beats tree, water beats fire and tree beats water, and each reverse pairing loses.
	/// Light and dark each win against the other. Every other pairing, including same-element
	/// pairs, is a draw.
	/// </summary>
	public static CharacterElementRelation GetPropertyRelation(CharacterElement attackElement, CharacterElement defenceElement){


		if (attackElement == CharacterElement.FIRE && defenceElement == CharacterElement.TREE) {
			return CharacterElementRelation.PropertyRelationWin;
		} else if (attackElement == CharacterElement.WATER && defenceElement == CharacterElement.FIRE) {
			return CharacterElementRelation.PropertyRelationWin;
		} else if (attackElement == CharacterElement.TREE && defenceElement == CharacterElement.WATER) {
			return CharacterElementRelation.PropertyRelationWin;
		} else if (attackElement == CharacterElement.LIGHT && defenceElement == CharacterElement.DARK) {
			return CharacterElementRelation.PropertyRelationWin;
		} else if (attackElement == CharacterElement.DARK && defenceElement == CharacterElement.LIGHT){
			return CharacterElementRelation.PropertyRelationWin;
		} else if (attackElement == CharacterElement.FIRE && defenceElement == CharacterElement.WATER) {
			return CharacterElementRelation.PropertyRelationLose;
		} else if (attackElement == CharacterElement.WATER && defenceElement == CharacterElement.TREE) {
			return CharacterElementRelation.PropertyRelationLose;
		} else if (attackElement == CharacterElement.TREE && defenceElement == CharacterElement.FIRE) {
			return CharacterElementRelation.PropertyRelationLose;
		} else {
			return CharacterElementRelation.PropertyRelationDraw;
		} 

	}

	public static bool IsElementRelationWin(CharacterElement attackProperty, CharacterElement defenceProperty){
		if (GetPropertyRelation (attackProperty, defenceProperty) == CharacterElementRelation.PropertyRelationWin) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Steps: base attack from unit data; a summed percent attack bonus (plus back attack); a
	/// compounding hit-count bonus; a summed percent defence cut; the element multiplier; halving
	/// for each corner shot; then a floor of 1. Example: base 100 with 20 percent bonus gives 120.
	/// </summary>
	static public IEnumerator CalculateSlingShotAttackDamage(Unit attackUnit, Unit defenceUnit, bool backAttack, Action<int> callback){
		float firstDamage = 0;
		firstDamage = attackUnit.GetData("IB_ATTACK_DAMAGE");

		float bonus2 = 0;
		bonus2 += attackUnit.GetElementAttackBonus (defenceUnit.Element);
		bonus2 += attackUnit.GetJobAttackBonus (defenceUnit.Job);
		bonus2 += attackUnit.GetTeamAttackBonus (defenceUnit.TeamId);
		if(backAttack){
			bonus2 += attackUnit.GetBackAttackBonus ();
		}
		float secendDamage = firstDamage * (1+bonus2 * 0.01f);

		float thirdDamage = 0;
		float hitCountBonusDamage = 0;
		// A breaking attacker gets no hit-count bonus. Otherwise the bonus compounds per
		// accumulated hit: a bonus of 10 with 2 hits gives 120·1.1² − 120 = 25.2, and a bonus of
		// −10 gives 120·0.9² − 120 = −22.8.
		if (attackUnit.Breaking == false) {
			if (attackUnit.hitCountBonus >= 0) {
				float ratio = 1 + Mathf.Abs(attackUnit.hitCountBonus) * 0.01f;
				hitCountBonusDamage = secendDamage * Mathf.Pow (ratio, attackUnit.feedbackData.AccumulatedSlingShotHitCount) - secendDamage;
			} else {
				float ratio = 1 - Mathf.Abs(attackUnit.hitCountBonus) * 0.01f;
				hitCountBonusDamage = -(secendDamage - (secendDamage * Mathf.Pow (ratio, attackUnit.feedbackData.AccumulatedSlingShotHitCount)));

			}
		}
		
		
		float bonus3 = 0;
		bonus3 += defenceUnit.GetElementDefenceBonus (attackUnit.Element); //100을 제외 한 나머지 값) / 100
		bonus3 += defenceUnit.GetJobDefenceBonus (attackUnit.Job); //100을 제외 한 나머지 값) / 100
		bonus3 += defenceUnit.GetTeamDefenceBonus (attackUnit.TeamId); //100을 제외 한 나머지 값) / 100
		// Continuing the example, a defence total of 20 gives (120 + 25.2)·0.8 = 116.16.
		thirdDamage = (secendDamage+hitCountBonusDamage) * (1-bonus3*0.01f);
		
		CharacterElementRelation propertyBonusResult = GetPropertyRelation(attackUnit.Element, defenceUnit.Element);
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationWin) {
			thirdDamage *= 1.5f;
		}
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationLose) {
			thirdDamage *= 0.5f;
		}

		float finalDamage = thirdDamage;

		if(defenceUnit.beShotCountCorner > 0){
			// Two corner shots divide the damage by 4.
			finalDamage /= (Mathf.Pow (2, defenceUnit.beShotCountCorner));
		}

		// The floor of 1 is applied before the int cast, which truncates, so every hit deals at
		// least 1.
		if (finalDamage < 1) {
			finalDamage = 1;
		}

		callback (((int) finalDamage));
		yield return null;

	}

	/// <summary>
	/// Same chain as slingshot damage, with attackRatio as a percent multiplier (150 means ×1.5).
	/// It has no back-attack bonus, no hit-count bonus and no corner halving.
	/// </summary>
	static public IEnumerator CalculateSkillAttackDamage(Unit attackUnit, Unit defenceUnit, float attackRatio, Action<int> callback){



		float firstDamage = 0;
		firstDamage = attackUnit.GetData("IB_ATTACK_DAMAGE");

		float bonus2 = 0;
		bonus2 += attackUnit.GetElementAttackBonus (defenceUnit.Element);
		bonus2 += attackUnit.GetJobAttackBonus (defenceUnit.Job);
		bonus2 += attackUnit.GetTeamAttackBonus (defenceUnit.TeamId);
		float secendDamage = firstDamage * (1+bonus2 * 0.01f) * (attackRatio * 0.01f);
		
		
		
		
		float bonus3 = 0;
		bonus3 += defenceUnit.GetElementDefenceBonus (attackUnit.Element); //100을 제외 한 나머지 값) / 100
		bonus3 += defenceUnit.GetJobDefenceBonus (attackUnit.Job); //100을 제외 한 나머지 값) / 100
		bonus3 += defenceUnit.GetTeamDefenceBonus (attackUnit.TeamId); //100을 제외 한 나머지 값) / 100
		float thirdDamage = secendDamage * (1-bonus3*0.01f);
		
		CharacterElementRelation propertyBonusResult = GetPropertyRelation(attackUnit.Element, defenceUnit.Element);
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationWin) {
			thirdDamage *= 1.5f;
		}
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationLose) {
			thirdDamage *= 0.5f;
		}

		float finalDamage = thirdDamage;



		if (finalDamage < 1) {
			finalDamage = 1;
		}

		callback (((int) finalDamage));
		yield return null;

	}

	/// <summary>
	/// Applies only the element multiplier: ×1.5 on a win, ×0.5 on a loss, unchanged on a draw.
	/// </summary>
	static public float CalculateElementAttackDamage(Unit attackUnit, Unit defenceUnit, float damage){

		CharacterElementRelation propertyBonusResult = GetPropertyRelation(attackUnit.Element, defenceUnit.Element);
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationWin) {
			damage *= 1.5f;
		}
		if (propertyBonusResult == CharacterElementRelation.PropertyRelationLose) {
			damage *= 0.5f;
		}

		return damage;
	}

	static public bool IsTargetElement(CharacterElement targetElement, CharacterElemntBitMask elementBitMask){
		// Element n is tested against bit n−1, so element 3 checks the mask bit with value 4.
		// Element values must start at 1.
		int result = (1 << ((int)targetElement - 1)) & (int)elementBitMask;

		if(result == 0){
			return false;
		}
		return true;
	}

	static public bool IsTargetElement(Unit targetUnit, CharacterElemntBitMask elementBitMask){
		return IsTargetElement (targetUnit.Element, elementBitMask);
	}

	static public bool IsNormalGrade(CharacterGrade grade){
		// Depends on the grade enum's order: every grade up to SILVER counts as normal, and every
		// grade from GOLD up counts as special.
		if(grade <= CharacterGrade.SILVER){
			return true;
		}
		return false;
	}

	static public bool IsSpecialGrade(CharacterGrade grade){
		if(grade >= CharacterGrade.GOLD){
			return true;
		}
		return false;
	}
	
}
