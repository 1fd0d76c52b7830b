/*
 * Static registry that tracks every entity, along with separate lists of active, user and mob
 * units, game items and skill objects, and hands out entity ids from one counter. Entities add and
 * remove themselves from the main list in Awake and OnDestroy. The typed create methods fill the
 * user, mob and item lists, while active units and skill objects enter through their own Add
 * calls. Mob units come from a pool built in Initailize, which must run before CreateMobUnit or
 * DeleteMobUnit. ComputeEntitySortingLayer orders the main list by screen position and turns each
 * index into a SortingOrder, and the pause and resume calls reach every entity's animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


static public class EntityManager
{
	/// <summary>
	/// Prefab paths that CreateGameItem picks by item type.
	/// </summary>
	const string itemHP = "Game/ef_buff_hp_item";
	const string itemSP = "Game/ef_buff_mp_item";
	
	/// <summary>
	/// The next id to hand out. Each create takes it and then increments it, so ids start at 1;
	/// Initailize and Reset set it back to 1.
	/// </summary>
	static int entityLastId = 1;
	
	static List<Entity> entityList = new List<Entity>();
	/// <summary>
	/// Returns the live list itself, so callers can change it; ComputeEntitySortingLayer reorders
	/// it in place.
	/// </summary>
	static public List<Entity> EntityList
	{
		get {
			return entityList;
		}
	}
	
	static List<Unit> activeUnitList = new List<Unit>();
	static public List<Unit> ActiveUnitList
	{
		get{
			return activeUnitList;
		}
	}
	
	static List<Unit> userUnitList = new List<Unit>();
	static public List<Unit> UserUnitList
	{
		get {
			return userUnitList;
		}
	}
	
	static List<Unit> mobUnitList = new List<Unit>();
	static public List<Unit> MobUnitList
	{
		get {
			return mobUnitList;
		}
	}
	
	static List<GameItem> gameItemList = new List<GameItem>();
	static public List<GameItem> GameItemList
	{
		get {
			return gameItemList;
		}
	}

	static List<SkillObject> skillObjectList = new List<SkillObject>();
	static public List<SkillObject> SkillObjectList
	{
		get {
			return skillObjectList;
		}
	}
	
	/// <summary>
	/// Both index straight into the user list, so they need at least one and four user units
	/// respectively or the access throws.
	/// </summary>
	static public Unit FisrtUnit
	{get {return userUnitList[0];}}
	static public Unit LastUnit
	{get {return userUnitList[3];}}

	
	static public int lastInstanceId = 1;
	
	/// <summary>
	/// Null until Initailize runs, and null again after Clear.
	/// </summary>
	static public GameObjectPool<Unit> mobUnitGameObjectPool;

	
	/// <summary>
	/// Clear nulls the pool, so the pool has to be built after Clear. The factory instantiates the
	/// unit prefab offscreen at (-100,-100) under "Entities" and makes it a mob. Entity ids are
	/// assigned later, in CreateMobUnit.
	/// </summary>
	static public void Initailize()
	{
		entityLastId = 1;
		Clear();

		mobUnitGameObjectPool = new GameObjectPool<Unit>(() => {
			GameObject goEntities = GameObject.Find("Entities") as GameObject;
			GameObject prefab = ResourceHelper.LoadPrefab("Game/Unit");
			GameObject unobj = GameObject.Instantiate(prefab, new Vector3(-100, -100), Quaternion.identity) as GameObject;
			unobj.transform.parent = goEntities.transform;
			Unit unit = unobj.GetComponent<Unit>();
			unit.entityType = Entity.EntityTYpe.EntityTypeUnit;
			unit.Mob = ((MonoBehaviour)unit).gameObject.AddComponent<UnitMob>();
			unit.UnitType = Unit.Type.Mob;
			return unit;
		}, null, 6, 2);
	}
	
	/// <summary>
	/// Unlike Initailize, this leaves the pool null after clearing, so Initailize has to run again
	/// before CreateMobUnit.
	/// </summary>
	static public void Reset()
	{
		entityLastId = 1;
		Clear();
	}
	
	/// <summary>
	/// Counts mobs that are alive and not on stand-by; waiting mobs in the list are not counted.
	/// </summary>
	static public int GetActiveMobUnitCount()
	{
		int ret = 0;
		for (int i=0; i<mobUnitList.Count; i++) {
			if (mobUnitList[i].IsAlive && !mobUnitList[i].IsStandBy) {
				ret++;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Scans the user list and then the mob list; returns null when neither holds the uid.
	/// </summary>
	static public Unit GetUnitByUid(long uid)
	{
		Unit unit = null;
		for (int i=0; i<userUnitList.Count; i++) {
			if (userUnitList[i].Uid == uid) {
				unit = userUnitList[i];
				break;
			}
		}
		
		for (int i=0; i<mobUnitList.Count; i++) {
			if (mobUnitList[i].Uid == uid) {
				unit = mobUnitList[i];
				break;
			}
		}
		
		return unit;
	}
	
	static public Unit GetMobUnitByUid(int uid)
	{
		Unit unit = null;
		for (int i=0; i<mobUnitList.Count; i++) {
			if (mobUnitList[i].Uid == uid) {
				unit = mobUnitList[i];
				break;
			}
		}
		
		return unit;
	}

	/// <summary>
	/// Builds a new list on each call; when the owner has no skill objects the list is empty, not
	/// null.
	/// </summary>
	static public List<SkillObject> GetSkillObject(Unit owner)
	{
		List<SkillObject> ret = skillObjectList.FindAll((SkillObject so) => {
			return so.Owner == owner;
		});

		return ret;
	}
	
	/// <summary>
	/// Empties the entity, unit and item lists without destroying any objects, and drops the pool
	/// reference.
	/// </summary>
	static public void Clear()
	{
		entityList.Clear();
		activeUnitList.Clear();
		userUnitList.Clear();
		mobUnitList.Clear();
		gameItemList.Clear();
		mobUnitGameObjectPool = null;
	}
	
	
	/// <summary>
	/// Walks backwards because DeleteMobUnit removes the current element; a forward loop would skip
	/// the element after each removal.
	/// </summary>
	static public void ClearMobUnit()
	{
		for (int i=mobUnitList.Count-1; i>=0; i--) {
			Unit target = mobUnitList[i];
			RemoveActiveUnit(target);
			DeleteMobUnit(target);
		}
	}
	
	/// <summary>
	/// Walks backwards for the same removal reason; each item's GameObject is also destroyed.
	/// </summary>
	static public void ClearGameItem()
	{
		for (int i=gameItemList.Count-1; i>=0; i--) {
			GameItem item = gameItemList[i];
			DeleteGameItem(item);
		}
	}
	
	static public void AddEntity(Entity entity)
	{
		entityList.Add(entity);		
	}
	
	static public bool RemoveEntity(Entity entity)
	{
		return entityList.Remove(entity);
	}
	
	/// <summary>
	/// No duplicate check: adding a unit twice leaves two entries, and Remove takes out only one.
	/// </summary>
	static public void AddActiveUnit(Unit unit)
	{
		activeUnitList.Add(unit);
	}
	
	static public void RemoveActiveUnit(Unit unit)
	{
		activeUnitList.Remove(unit);
	}
	
	static public void RemoveUserUnit(Unit unit)
	{
		userUnitList.Remove(unit);
	}
	
	static public void AddSkillObject(SkillObject skillObject)
	{
		skillObjectList.Add(skillObject);
	}
	static public void RemoveSkillObject(SkillObject skillObject)
	{
		skillObjectList.Remove(skillObject);
	}
	
	/// <summary>
	/// Returns the first mob whose Mob component reports boss, or null.
	/// </summary>
	static public Unit GetBossMobUnit()
	{
		return mobUnitList.Find((Unit u) => {
			return u.Mob.IsBoss;
		});
	}
		
	/// <summary>
	/// Declared as a coroutine, but all the work runs on the first step and the callback fires
	/// before yield break. The Default* stats are assigned before ApplyState, and SetHP comes after
	/// it. The unit is parked with its center at (-10,-10), facing (1,-1), and joins userUnitList
	/// but not the active list.
	/// </summary>
	static public IEnumerator CreateUserUnit(UserCharacter userCharacter, int orderNo, System.Action<Unit> callback)
	{
		Unit unit = null;

		#region 
		GameObject goEntities = GameObject.Find("Entities") as GameObject;
		GameObject prefab = ResourceHelper.LoadPrefab("Game/Unit");
		GameObject obj = GameObject.Instantiate(prefab, new Vector3(-100, -100), Quaternion.identity) as GameObject;
			
		obj.transform.parent = goEntities.transform;
		unit = obj.GetComponent<Unit>();
		// The user-specific component is added here; the mob counterpart is added only by the pool
		// factory.
		unit.User = ((MonoBehaviour)unit).gameObject.AddComponent<UnitUser>();
		unit.userCharacter = userCharacter;
		unit.orderNo = orderNo;
		unit.entityType = Entity.EntityTYpe.EntityTypeUnit;
        unit.entityId = entityLastId++;
		unit.UnitName = userCharacter.name;
		unit.UnitType = Unit.Type.User;
		unit.UserOid = userCharacter.UserUnit.user_oid;
		unit.OwnerUserOid = userCharacter.UserUnit.user_oid;

		unit.Uid = userCharacter.uid;
		unit.Id = userCharacter.char_id;
		unit.PersonId = userCharacter.personId;
		unit.TeamId = userCharacter.teamId;
		unit.Grade = userCharacter.grade;
        unit.Job = userCharacter.job;
		unit.Level = userCharacter.level;
		unit.Element = userCharacter.property;
		unit.Radius = userCharacter.size.MeterGame;
	
		unit.state1.attack = userCharacter.attack;
		unit.state1.backAttackBonus = 50f;
        
        unit.DefaultHPMax = userCharacter.hp;
        unit.DefaultMovementDistanceUserMeter = userCharacter.attackDistance;
		unit.DefaultMovemnetSpeedUserMeter = userCharacter.attackSpeed;
        unit.DefaultKnockbackDistanceUserMeter = userCharacter.knockbackDistance;
        unit.DefaultKnockbackSpeedUserMeter = userCharacter.knockbackSpeed;
		unit.ApplyState();

        unit.SetHP(userCharacter.hp);

		unit.MultiHitNum = userCharacter.multiHitNum;
		unit.MultiHitTime = userCharacter.multiHitTime;
        unit.attackType = userCharacter.attackType;
        unit.ignoreKnockback = userCharacter.ignoreKnockback;

		unit.resourceData = userCharacter.resourceData;
		unit.soundData = userCharacter.soundData;
		
		string spriteName = userCharacter.resCharacter;
		unit.AddSprite(spriteName);
        
		unit.AddBarrier();
		unit.CreateUserSkill(userCharacter);
		unit.MakeSoundDic();
		
		unit.LookAtDirection = new Vector3(1.0f, -1, 0.0f);
		unit.CenterPosition = new Vector3(-10, -10, 0);
		userUnitList.Add(unit);
		#endregion
		
		callback(unit);
		yield break;
	}
	
	/// <summary>
	/// Takes a unit from the pool, so Initailize must have run, and calls Reset on it before any
	/// field is refilled. Like CreateUserUnit, it finishes in one step and calls back at once.
	/// Level is fixed at 1; stats come from mobStatData, while identity and visuals come from
	/// exportCharacter.
	/// </summary>
	static public IEnumerator CreateMobUnit(ExCharacterData exportCharacter, ExMobStatData mobStatData, int orderNo, System.Action<Unit> callback)
	{
		Unit unit = null;

		unit = mobUnitGameObjectPool.Get();
		unit.Reset();
		
		unit.orderNo = orderNo;
        unit.entityId = entityLastId++;
		unit.UnitName = exportCharacter.name;
		
		unit.PersonId = exportCharacter.personId;
		unit.TeamId = exportCharacter.teamId;
		unit.Id = exportCharacter.char_id;
		unit.Mob.MobId = mobStatData.id;
		unit.Grade = exportCharacter.grade;
        unit.Job = exportCharacter.job;
		unit.Element = exportCharacter.element;
		unit.Level = 1;
		unit.Radius = exportCharacter.size.MeterGame;
		
		unit.state1.attack = mobStatData.attack;
		unit.state1.backAttackBonus = 50f;

		unit.DefaultHPMax = mobStatData.hp;
		unit.DefaultMovementDistanceUserMeter = mobStatData.distance;
		unit.DefaultMovemnetSpeedUserMeter = mobStatData.speed;
		unit.DefaultKnockbackDistanceUserMeter = mobStatData.knockbackDistance;
		unit.DefaultKnockbackSpeedUserMeter = mobStatData.knockbackSpeed;
		unit.ApplyState();

		unit.SetHP(mobStatData.hp);

		unit.MultiHitNum = exportCharacter.multiHitNum;
		unit.MultiHitTime = exportCharacter.multiHitTime;
		unit.attackType = mobStatData.attackType;
		unit.ignoreKnockback = mobStatData.ignoreKnockback;
		
		unit.resourceData = exportCharacter.resourceData;
		unit.soundData = exportCharacter.soundData;
		
		// Scale is set after Radius, and the Scale setter multiplies the stored radius by it: with
		// a current scale of 1, size 0.5 and scale 2, the radius goes from 0.5 to 1.0. A scale
		// near 0 is treated as 1.
		unit.Scale = mobStatData.scale;
		
		string spriteName = exportCharacter.resourceData.resCharacter;
		unit.AddSprite(spriteName);
		
		unit.AddBarrier();
		unit.CreateMobSkill(mobStatData);
		
		unit.MakeSoundDic();
		
		mobUnitList.Add(unit);
		
		callback(unit);
		yield break;
	}

	
	/// <summary>
	/// Only GravityField and LandMine have prefab paths here. Awake runs during Instantiate, so the
	/// entity is already in entityList before this method gives it the next id.
	/// </summary>
	static public GameObject Create<T>() where T : Entity
	{
		GameObject obj = null;
		
		if (typeof(T) == typeof(GravityField)) {
			GameObject prefab = ResourceHelper.LoadPrefab("Game/GravityField");
			obj = GameObject.Instantiate(prefab) as GameObject;
		}
		
		if (typeof(T) == typeof(LandMine)) {
			GameObject prefab = ResourceHelper.LoadPrefab("Game/LandMine");
			obj = GameObject.Instantiate(prefab) as GameObject;
		}

		Entity entity = obj.GetComponent<Entity>();
		entity.entityId = entityLastId++;
		
		return obj;
	}
	
	
	/// <summary>
	/// Reparents the object and resets its local position and scale, so it sits at the parent's
	/// origin at the parent's scale.
	/// </summary>
	static public GameObject Create<T>(UnityEngine.Transform parent) where T : Entity
	{
		GameObject obj = Create<T>();
		
		if (obj != null) {
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
		}
		
		return obj;
	}
	
	
	
	/// <summary>
	/// Returns null for null data or for an item type other than HP and SP. Otherwise it
	/// instantiates the prefab at the origin, hands it the data, which sets the item's radius,
	/// gives it an id and registers it.
	/// </summary>
	static public GameItem CreateGameItem(GameItemData data)
	{
		GameItem d = null;
				
		#region
		if (data == null) {
		} else {
			GameObject prefab = null;
			if (data.itemType == GameItemType.HP) {
				prefab = ResourceHelper.LoadPrefab(itemHP);
			} 
			
			if (data.itemType == GameItemType.SP) {
				prefab = ResourceHelper.LoadPrefab(itemSP);
			}
			
			if (null != prefab) {
				GameObject obj = GameObject.Instantiate(prefab, new Vector3(0, 0), Quaternion.identity) as GameObject;
				obj.name = string.Format("Item {0} {1}", data.itemType, data.itemType);
				d = obj.GetComponent<GameItem>();
				d.SetGameItemData(data);
				d.entityId = entityLastId++;
				gameItemList.Add(d);
			}
		}
		#endregion
		
		return d;
	}
	
	/// <summary>
	/// Ignores non-mob units. The unit leaves both the mob and the active lists and goes back to
	/// the pool instead of being destroyed.
	/// </summary>
	static public void DeleteMobUnit(Unit unit)
	{
		if (!unit.IsMob) {
			return;
		}
		
		mobUnitList.Remove(unit);
		activeUnitList.Remove(unit);
		mobUnitGameObjectPool.Release(unit);
	}	

	static public void DeleteGameItem(GameItem item)
	{
		gameItemList.Remove(item);
		GameObject.Destroy(item.gameObject);
	}
	
	/// <summary>
	/// Deletes only the first item with the id; the break is needed because the removal shifts the
	/// list under the loop index.
	/// </summary>
	static public void DeleteGameItem(int entityId)
	{
		for (int i=0; i<gameItemList.Count; i++) {
			if (gameItemList[i].entityId == entityId) {
				DeleteGameItem(gameItemList[i]);
				break;
			}
		}	
	}
	
	/// <summary>
	/// Only the active list changes, and the dead unit stays in userUnitList. The loop runs
	/// backwards because of the removal.
	/// </summary>
	static public void RemoveDeadUserUnit()
	{
		for (int i=activeUnitList.Count-1; i>=0; i--) {
			Unit u = activeUnitList[i];
			if (u.IsUser && u.IsDead) {
				RemoveActiveUnit(u);
			}
		}
	}
	
	static public void ComputeEntitySortingLayer()
	{
		// The sort key is larger bottom y first, then smaller bottom x, then smaller entityId. The
		// id tie-break gives a fixed order even though List.Sort is unstable. Bottoms at y 2 and y
		// -1 get orders 0 and 1, so offsets 0 and 1000.
		entityList.Sort((Entity a, Entity b) => {
			#region
			// y좌표가 화면의 아래 방향일 수록 높은 값을 가지도록 한다.
			if (a.BottomPosition.y > b.BottomPosition.y) {
				return -1;		// 위쪽으로 정렬, 그러나 이것만으로는 정렬이 되지 않으므로 아래 2개의 조건을 추가 하도록 한다.
			}
			
			if (a.BottomPosition.y < b.BottomPosition.y) {
				return 1;
			}
			
			if (a.BottomPosition.x < b.BottomPosition.x) {
				return -1;
			}
			
			if (a.BottomPosition.x > b.BottomPosition.x) {
				return 1;
			}
			
			if (a.entityId < b.entityId) {
				return -1;		
			} 

			if (a.entityId > b.entityId) {
				return 1;
			}
			
			#endregion
			
			return 0;
		});
		
		// Each list index becomes an order. SortingOrder ignores unchanged values, so only
		// entities whose rank changed update their renderer offset.
		for (int i=0; i<entityList.Count; i++) {
			entityList[i].SortingOrder = i;
		}
	}
	
	
	
	/// <summary>
	/// Calls each entity's virtual PauseAnimator, so subclass animator lookups such as GameItem's
	/// apply.
	/// </summary>
	static public void PauseAnimation()
	{
		for (int i=0; i<entityList.Count; i++) {
			entityList[i].PauseAnimator();
		}
	}
	
	static public void ResumeAnimation()
	{
		for (int i=0; i<entityList.Count; i++) {
			entityList[i].ResumeAnimator();
		}
	}
}
