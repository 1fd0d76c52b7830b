/*
 * Base component for game objects that keeps handles to Head, Center, Bottom and Body child
 * objects, a scale-adjusted collision radius, a sorting offset, a shadow and an animator. Awake
 * registers each instance with EntityManager and finds the children by name, and OnDestroy
 * unregisters it, so the manager's entity list follows object lifetime. The Head, Center and
 * Bottom position getters fall back to the object's own transform when the child is missing. Kill
 * runs a coroutine that calls the three kill hooks in order around an optional wait, and each
 * subclass supplies its own JSON save and load.
 */
using UnityEngine;
using System.Collections;

public abstract class Entity : MonoBehaviour, IAnimatorControl, IGameSave
{
	/// <summary>
	/// The values leave a gap between Unit (0) and the item and shape kinds (10, 11); None (-1)
	/// stays until a creator sets the type.
	/// </summary>
	public enum EntityTYpe
	{
		EntityTypeNone = -1,
		EntityTypeUnit = 0,
		EntityTypeGameItem = 10,
		EntityTypeShape = 11,	// 판정만 사용한다.
	}

	/// <summary>
	/// Shared by all subclasses: raised in Awake, lowered in OnDestroy, so it counts live
	/// instances.
	/// </summary>
	static private int entityCount = 0;
	public EntityTYpe entityType = EntityTYpe.EntityTypeNone;
	/// <summary>
	/// Stays -1 until EntityManager hands out the next id; it is also the last tie-breaker when
	/// entities are sorted.
	/// </summary>
	public int entityId = -1;
	
	/// <summary>
	/// Cached in Awake; the position fallbacks and the Scale setter read it, so they need Awake to
	/// have run.
	/// </summary>
	private Transform _myTransform;
	
	#region Entity
	// head
	[SerializeField] private GameObject _head = null;
	[SerializeField] private Transform _headTransform = null;
	/// <summary>
	/// The setter keeps the object and its cached transform in step; null clears both.
	/// </summary>
	public GameObject Head {
		get {
			return _head;
		}
		set {
			if (null != value) {
				_head = value;
				_headTransform = _head.transform;
			} else {
				_head = null;
				_headTransform = null;
			}
		}
	}
	public Transform HeadTransform {
		get {
			return _headTransform;
		}
	}
	/// <summary>
	/// Reads fall back to the entity's own position when there is no Head child; the setter writes
	/// the Head transform directly and needs one.
	/// </summary>
	public Vector3 HeadPosition {
		get {
			if (null != _headTransform) {
				return _headTransform.position;
			} else {
				return _myTransform.position;
			}
		}
		set {
			_headTransform.position = value;
		}
	}
	
	// center
	[SerializeField] private GameObject _center = null;
	[SerializeField] private Transform _centerTransform = null;
	public Vector3 DefulatCenterPosition {get;set;}
	public GameObject Center {
		get {
			return _center;
		}
		set {
			if (null != value) {
				_center = value;
				_centerTransform = _center.transform;
			} else {
				_center = null;
				_centerTransform = null;
			}
		}
	}
	public Transform CenterTransform {
		get {
			return _centerTransform;
		}
	}	
	
	/// <summary>
	/// 엔티티 몸통의 로컬 위치
	/// 	바닥과 머리의 중간 위치에 있지만 항상 그리 되어 있는 구조는 아니다.
	/// </summary>
	public Vector3 CenterPosition {
		get {
			if (null != _centerTransform) {
				return _center.transform.position;
			} else {
				return _myTransform.position;
			}
		}
		// Moves the root so that the Center child lands on value. The child's local offset is
		// multiplied by Scale because the root's localScale is Scale: offset (0,1,0), Scale 2 and
		// value (5,5,0) put the root at (5,3,0). The old world center is saved first.
		set {
			if (_centerTransform != null) {
				preCenterPosition = _centerTransform.position;
				_myTransform.position = value - (_centerTransform.localPosition * this.Scale);
			} else {
				preCenterPosition = _myTransform.position;
				_myTransform.position = value;
			}
		}
	}
	
	/// <summary>
	/// Holds the center as it was just before the last CenterPosition assignment, so callers can
	/// compare the old and new positions.
	/// </summary>
	private Vector3 preCenterPosition;
	public Vector3 PreCenterPosition {
		get {
			return preCenterPosition;
		}
		set {
			preCenterPosition = value;
		}
	}
	
	
	// bottom
	[SerializeField] private GameObject _bottom = null;
	[SerializeField] private Transform _bottomTransform = null;
	public GameObject Bottom {
		get {
			return _bottom;
		}
		set {
			if (null != value) {
				_bottom = value;
				_bottomTransform = _bottom.transform;
			} else {
				_bottom = null;
				_bottomTransform = null;
			}
		}
	}
	public Transform BottomTransform {
		get {
			return _bottomTransform;
		}
	}
	/// <summary>
	/// EntityManager sorts by this value and CreateShadow uses it to place the shadow; it has the
	/// same fallback rule as HeadPosition.
	/// </summary>
	public Vector3 BottomPosition {
		get {
			if (null != _bottomTransform) {
				return _bottomTransform.position;
			} else {
				return _myTransform.position;
			}
		}
		set {
			_bottomTransform.position = value;
		}
	}
	
	/// <summary>
	/// Head, Central, Bottom을 포함한 객체.
	/// 스프라이트 애니메이션을 직접하기 때문에 Transform을 공유한다.
	/// </summary>
	/// <value>The body.</value>
	private GameObject _body;
	private Transform _bodyTransform;
	/// <summary>
	/// Only Awake assigns it in the code here.
	/// </summary>
	public GameObject Body
	{
		get {
			return _body;
		}
		private set {
			_body = value;
			if (null != _body) {
				_bodyTransform = _body.transform;
			}
		}
	}
	public Transform BodyTransform {
		get {
			return _bodyTransform;
		}
	}
	#endregion
	
	#region ShaDow
	private GameObject _shadow;
	public GameObject Shadow
	{
		get {
			return _shadow;
		}
	}
	#endregion
	
	// Etc
	[SerializeField] protected GameMeterData radiusData;
	/// <summary>
	/// Stored in game meters inside radiusData. The setter multiplies by the current scale, so 0.5
	/// on an entity with Scale 2 stores 1.0, and the getter returns that stored value.
	/// </summary>
	public float Radius
	{
		get {
			return radiusData.MeterGame;
		}
		set {
			radiusData.MeterGame = value * scale;
		}
	}
	[SerializeField] private float scale = 1.0f;
	/// <summary>
	/// A value close to 0 becomes 1. The stored radius is then multiplied by the new scale, and
	/// only x and y of localScale take the scale while z stays 1.
	/// </summary>
	public float Scale
	{
		get {
			return scale;
		}
		set {
			if (Mathf.Approximately(value, 0.0f)) {
				scale = 1.0f;
			} else {
				scale = value;
			}
			radiusData.MeterGame = radiusData.MeterGame * scale;
			_myTransform.localScale = new Vector3(scale, scale, 1.0f);
		}
	}
	
	// sorting
	private SortingLayerSpriteRendererExtension _sortingLayerEX = null;
	/// <summary>
	/// Looked up on first use, on this object and then on its children. If neither has one, the
	/// field stays null and the search repeats on the next access.
	/// </summary>
	public SortingLayerSpriteRendererExtension SortingLayerEX {
		get {
			if (null == _sortingLayerEX) {
				_sortingLayerEX = GetComponent<SortingLayerSpriteRendererExtension>();
				if (null == _sortingLayerEX) {
					_sortingLayerEX = GetComponentInChildren<SortingLayerSpriteRendererExtension>();
				}
			}
			return _sortingLayerEX;
		}
	}
	
	[SerializeField] private int _sortingOrder = 0;
	/// <summary>
	/// Each order step is 1000 units of offset, so order 3 sets offset 3000. An unchanged value, or
	/// a missing sorting extension, leaves both the field and the offset as they are.
	/// </summary>
	public int SortingOrder {
		get {
			return _sortingOrder;
		}
		set {
			if (_sortingOrder != value && SortingLayerEX != null) {
				_sortingOrder = value;
				SortingLayerEX.SetOffset(_sortingOrder * 1000);
			}
		}
	}
	
	
	

	
	protected virtual void OnEnable()
	{
	}
	
	/// <summary>
	/// Registers before the children are found, and the lookup uses exact child names. Overrides
	/// call base first, as GameItem does.
	/// </summary>
	protected virtual void Awake()
	{
		entityCount++;
		EntityManager.AddEntity(this);

		this._myTransform = this.transform;
		this.Head = GameObjectExtension.FindChildGameObject(this.gameObject, "Head");
		this.Center = GameObjectExtension.FindChildGameObject(this.gameObject, "Center");
		this.Bottom = GameObjectExtension.FindChildGameObject(this.gameObject, "Bottom");
		this.Body = GameObjectExtension.FindChildGameObject(this.gameObject, "Body");
	}
	
	protected virtual void OnDestroy()
	{
		entityCount--;
		EntityManager.RemoveEntity(this);
	}
	
	protected virtual void OnBeforKill() 
	{
	}
	
	protected virtual void OnKilling()
	{
	}
	
	protected virtual void OnAfterKill() 
	{
	}
		
	/// <summary>
	/// Runs on this object's coroutine scheduler, so the sequence stops if the object is disabled
	/// or destroyed during the delay.
	/// </summary>
	public void Kill(float delay, System.Action<Entity> action)
	{
		base.StartCoroutine(KillWithDelay(delay, action));
	}
	
	/// <summary>
	/// OnBeforKill runs at once. A delay of zero or less skips the wait, so OnKilling, OnAfterKill
	/// and the callback run in the same frame. The callback, when one is given, comes last and
	/// receives this entity.
	/// </summary>
	IEnumerator KillWithDelay(float delay, System.Action<Entity> action)
	{
		OnBeforKill();
		
		if (delay > 0.0f) {
			yield return new WaitForSeconds(delay);
		}
		
		OnKilling();
		
		OnAfterKill();
		
		if (action != null) {
			action(this);
		}
		
		yield break;
	}
	
	
#region Shadow
	/// <summary>
	/// An existing shadow is reactivated. Otherwise the prefab is loaded, parented under Body at
	/// BottomPosition and scaled to Radius/0.5, so radius 0.5 gives scale 1 and radius 1.0 gives
	/// scale 2.
	/// </summary>
	public void CreateShadow()
	{
		if (this._shadow) {
			this._shadow.SetActive(true);
		} else {
			this._shadow = Instantiate(Resources.Load<GameObject>("Game/Entity@Shadow")); 
			this._shadow.name = "Shadow";
			this._shadow.transform.parent = BodyTransform;
			this._shadow.transform.position = BottomPosition;
			this._shadow.transform.localRotation = Quaternion.identity;
			this._shadow.transform.localScale = new Vector3(Radius/0.5f, Radius/0.5f, 1.0f);
		}
	}
	
	/// <summary>
	/// Only deactivates the shadow, keeping the object for CreateShadow to reuse.
	/// </summary>
	public void DeleteShadow()
	{
		if (this._shadow) {
			this._shadow.SetActive(false);
		}
	}
#endregion

#region Animation
	[SerializeField] protected Animator _animator = null;
	/// <summary>
	/// Searches below a child named "Entity Sprite". Without that child the field stays null and
	/// the search repeats on every access.
	/// </summary>
	public virtual Animator animator {
		get {
			if (null == _animator) {
				Transform modelTransform = this._myTransform.FindChild("Entity Sprite");
				if (modelTransform != null) {
					this._animator = modelTransform.GetComponentInChildren<Animator>();
				}
			}
			return this._animator;
		}
	}
	
	/// <summary>
	/// Speed 0 freezes playback; ResumeAnimator sets speed 1, not whatever speed was set before.
	/// </summary>
	public virtual void PauseAnimator()
	{
		if (null != animator) {
			animator.speed = 0;
		}
	}
	
	public virtual void ResumeAnimator()
	{
		if (null != animator) {
			animator.speed = 1.0f;
		}
	}
#endregion

	/// <summary>
	/// Circle overlap test on center positions that counts touching as a hit: centers 3 apart with
	/// radii 1 and 2 collide.
	/// </summary>
	public static bool IsCollision(Entity entity1, Entity entity2)
	{
		float dist = Vector3.Distance(entity1.CenterPosition, entity2.CenterPosition);
		return (dist <= entity1.Radius + entity2.Radius);
	}
	
	public static bool IsCollision(Vector3 position1, float radius1, Vector3 position2, float radius2)
	{
		float dist = Vector3.Distance(position1, position2);
		return (dist <= radius1 + radius2);
	}
	
	public abstract void FromJson(string json);
	public abstract string ToJson();
}
