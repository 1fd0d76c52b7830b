/*
 * Base component for every skill kind: it holds identity, owner and value fields and forwards
 * Unity's Awake and OnDestroy to the overridable Initialize and OnFinalize hooks. It also supplies
 * shared geometry and targeting helpers. IsCollision tests a unit against the area given by the
 * subclass's GetScopeType and GetSize. The IsTarget overloads filter by side, or by exported
 * grade, level, element and job conditions, and GetKnockbackDirection turns a direction type into
 * a vector.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Skill : MonoBehaviour {
	[SerializeField] private int     id         = -1;
	[SerializeField] private string  skillName;
	[SerializeField] private Unit    owner;
	[SerializeField] private float   skillValue;

	public List<GameBuff> gameBuffList = new List<GameBuff>();
	
	private int    level = 1;
	private string skillDescription;
	
	public int Id {
		get { return this.id; }
		set { this.id = value; }
	}
	
	public string SkillName {
		get { return this.skillName; }
		set { this.skillName = value; }
	}
	
	public string SkillDescription {
		get { return this.skillDescription; }
		set { this.skillDescription = value; }
	}
	
	/// <summary>
	/// Setting the owner parents this object under the owner's transform at zero local offset, so
	/// the skill follows the unit until Execute moves it; the value must not be null.
	/// </summary>
	public virtual Unit Owner {
		get {
			return this.owner;
		}
		set {
			this.owner = value;

			transform.parent   = this.owner.transform;
			transform.localPosition = Vector3.zero;
		}
	}
	
	public int Level {
		get {
			return this.level;
		}
		set {
			this.level = value;
		}
	}
	
	public float SkillValue {
		get {
			return this.skillValue;
		}
		set {
			this.skillValue = value;
		}
	}

	void Awake() {
		Initialize();
	}
	void OnDestroy() {
		OnFinalize();
	}
	protected virtual void Initialize() {}
	protected virtual void OnFinalize() {}	

	public virtual void Execute(Unit other) {
	}

	/// <summary>
	/// Every test widens the area by the target's Radius, so a unit counts as soon as its edge
	/// reaches the area. NONE or any unlisted scope returns false.
	/// </summary>
	public bool IsCollision(Unit targetUnit) {
		if (GetScopeType() == SkillScopeType.CIRCLE) {
			float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
			
			// Circle: with size 2 and radius 0.5, any centre within 2.5 is hit.
			if (distance <= GetSize() + targetUnit.Radius) {
				return true;
			}
		}
		else if (GetScopeType() == SkillScopeType.DONUT) {
			float distance = Vector3.Distance(transform.position, targetUnit.CenterPosition);
			
			// Ring: with size 2 and radius 0.5, the centre must lie between 0.5 and 2.5 from the
			// skill.
			if (distance <= GetSize() + targetUnit.Radius && distance >= GetSize() * 0.5f - targetUnit.Radius) {
				return true;
			}
		}
		else if (GetScopeType() == SkillScopeType.RECT_HORIZONTAL) {
			// Horizontal band: only y is checked, so the band spans the whole width.
			if (targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius) {
				if (targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius) {
					return true;
				}
			}
		}
		else if (GetScopeType() == SkillScopeType.RECT_VERTICAL) {
			// Vertical band: only x is checked.
			if (targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius) {
				if (targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius) {
					return true;
				}
			}
		}
		else if (GetScopeType() == SkillScopeType.WHOLE) {
			return true;
		}
		else if (GetScopeType() == SkillScopeType.CROSS) {
			// Union of the horizontal and vertical bands, forming a plus shape.
			if ((targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius && targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius) ||
			    (targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius && targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius)) {
				return true;
			}
		}
		else if (GetScopeType() == SkillScopeType.SALTIRE) {
			// The offset is rotated by 45° and then given the same band test as the cross, so the
			// arms run along the diagonals.
			Vector3 targetPosition = new Vector3(targetUnit.CenterPosition.x - transform.position.x, targetUnit.CenterPosition.y - transform.position.y, 0.0f);
			Quaternion q = Quaternion.AngleAxis(45, Vector3.forward);
			
			targetPosition = q * targetPosition;
			
			if ((targetPosition.x >= -GetSize() - targetUnit.Radius && targetPosition.x <= GetSize() + targetUnit.Radius) ||
			    (targetPosition.y >= -GetSize() - targetUnit.Radius && targetPosition.y <= GetSize() + targetUnit.Radius)) {
				return true;
			}
		}
		else if (GetScopeType() == SkillScopeType.SQUARE) {
			// Axis-aligned square whose half-width is size plus radius.
			if (targetUnit.CenterPosition.x >= transform.position.x - GetSize() - targetUnit.Radius) {
				if (targetUnit.CenterPosition.x <= transform.position.x + GetSize() + targetUnit.Radius) {
					if (targetUnit.CenterPosition.y >= transform.position.y - GetSize() - targetUnit.Radius) {
						if (targetUnit.CenterPosition.y <= transform.position.y + GetSize() + targetUnit.Radius) {
							return true;
						}
					}
				}
			}
		}
		else if (GetScopeType() == SkillScopeType.DIAMOND) {
			// Rotates the target's centre 45° about the skill's position before the square test,
			// which gives a square turned 45°.
			float x = Mathf.Cos(45.0f * Mathf.Deg2Rad) * (targetUnit.CenterPosition.x - transform.position.x) - Mathf.Sin(45.0f * Mathf.Deg2Rad) * (targetUnit.CenterPosition.y - transform.position.y) + transform.position.x;
			float y = Mathf.Sin(45.0f * Mathf.Deg2Rad) * (targetUnit.CenterPosition.x - transform.position.x) + Mathf.Cos(45.0f * Mathf.Deg2Rad) * (targetUnit.CenterPosition.y - transform.position.y) + transform.position.y;
			
			if (x >= transform.position.x - GetSize() - targetUnit.Radius) {
				if (x <= transform.position.x + GetSize() + targetUnit.Radius) {
					if (y >= transform.position.y - GetSize() - targetUnit.Radius) {
						if (y <= transform.position.y + GetSize() + targetUnit.Radius) {
							return true;
						}
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Defaults for subclasses: size 0, scope NONE (so IsCollision is false), ratio 100, one hit
	/// and no delay.
	/// </summary>
	public virtual float           GetSize() { return 0; }
	public virtual SkillScopeType  GetScopeType() { return SkillScopeType.NONE; }
	public virtual float           GetAttackRatio() { return 100; }
	public virtual int             GetMultiHitCount() { return 1; }
	public virtual float           GetMultiHitTime() { return 0; }

	/// <summary>
	/// Enemy means a different UnitType, team means the same UnitType but another instance, and me
	/// means the same instance. Flags combine, so TARGET_ME | TARGET_TEAM matches every unit
	/// sharing unitA's UnitType.
	/// </summary>
	public bool IsTarget(Unit unitA, Unit unitB, SkillTargetType targetType) {
		if ((targetType & SkillTargetType.TARGET_ENEMY) != 0 && unitA.UnitType != unitB.UnitType) {
			return true;
		}
		if ((targetType & SkillTargetType.TARGET_TEAM) != 0 && unitA.UnitType == unitB.UnitType && unitA != unitB) {
			return true;
		}
		if ((targetType & SkillTargetType.TARGET_ME) != 0 &&  unitA == unitB) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A null condition allows every unit. Grade, element and job value v tests bit 1 &lt;&lt; (v −
	/// 1) of its mask, so grade 3 needs bit 0b100, and the level must lie in the inclusive
	/// min-to-max range.
	/// </summary>
	public bool IsTarget(Unit targetUnit, ExportSkillStateCondition skillcondition) {
		if (skillcondition == null) return true;

		if ((((1 << ((int)targetUnit.Grade - 1))) & (int)skillcondition.gradeBitMask) == 0) return false;
		if (targetUnit.Level < skillcondition.levelMin || targetUnit.Level > skillcondition.levelMax) return false;
		if ((((1 << ((int)targetUnit.Element - 1))) & (int)skillcondition.elementBitMask) == 0) return false;
		if ((((1 << ((int)targetUnit.Job - 1))) & (int)skillcondition.jobBitMask) == 0) return false;

		return true;
	}

	/// <summary>
	/// FROM_ME and TO_ME return the raw offset between centres, not normalized, so its length
	/// equals their distance. MY_DIRECTION copies the actor's facing, the ANGLE types give a unit
	/// axis vector, and any other type gives zero.
	/// </summary>
	public static Vector3 GetKnockbackDirection(Unit actionUnit, Unit targetUnit, SkillKnockbackDirectionType knockbackDirectionType) {
		Vector3 direction = Vector3.zero;
		if (knockbackDirectionType == SkillKnockbackDirectionType.FROM_ME) {
			direction = targetUnit.CenterPosition - actionUnit.CenterPosition;
		}
		else if (knockbackDirectionType == SkillKnockbackDirectionType.TO_ME) {
			direction = actionUnit.CenterPosition - targetUnit.CenterPosition;
		}
		else if (knockbackDirectionType == SkillKnockbackDirectionType.MY_DIRECTION) {
			direction = actionUnit.Direction;
		}
		else {
			if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_TOP) {
				direction += Vector3.up;
			}
			if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_BOTTOM) {
				direction += Vector3.down;
			}
			if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_LEFT) {
				direction += Vector3.left;
			}
			if (knockbackDirectionType == SkillKnockbackDirectionType.ANGLE_RIGHT) {
				direction += Vector3.right;
			}
		}
		return direction;
	}
	
	/// <summary>
	/// Removes the buff from gameBuffList; a buff that is not in the list leaves it unchanged.
	/// </summary>
	public virtual void RemoveBuff(GameBuff buff) {
		gameBuffList.Remove(buff);
	}
}
