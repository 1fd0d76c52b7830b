/*
 * Pickup entity that holds GameItemData. When a unit marked as attacker touches it, it marks
 * itself used and calls the unit's HP or SP recovery with the item's value, depending on the item
 * type. Items cannot be saved, because both JSON methods throw.
 */
using UnityEngine;

public class GameItem : Entity {
	[SerializeField] private bool used = false;
	public bool Used {
		get {
			return used;
		}
		set {
			used = value;
		}
	}
	
	[SerializeField] private GameItemData itemData;
	public GameItemData ItemData
	{
		get {
			return itemData;
		}
	}
	
	public void SetGameItemData(GameItemData data)
	{
		// The radius goes through Entity's setter, so it is multiplied by the current scale.
		itemData = data;
		this.Radius = itemData.radius.MeterGame;
	}
		
	protected override void Awake()
	{
		base.Awake();
		used = false;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}	
	
	public override void FromJson(string json)
	{
		throw new System.NotSupportedException();
	}
	
	public override string ToJson()
	{
		throw new System.NotSupportedException();
	}
	
	/// <summary>
	/// DestroyImmediate removes the old renderer at once, since a deferred Destroy would still be
	/// there when AddComponent adds another. The scale is then fixed at half in x and y, outside
	/// Entity.Scale.
	/// </summary>
	public void AddSprite(string spriteName)
	{
		GameObject.DestroyImmediate(this.GetComponent<SpriteRenderer>());
		
		Sprite sprite = Resources.Load<Sprite>("Character/" + spriteName);
		SpriteRenderer spriteRenderer = this.gameObject.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
        spriteRenderer.sortingLayerName = "EffectBackground";
		this.gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 1);
	}	
	
	/// <summary>
	/// Units without Attacker leave the item untouched. Any item type other than HP or SP is marked
	/// used with no effect.
	/// </summary>
	public void OnUnitCollision(Unit unit)
	{
		if (!unit.Attacker) {
			return;
		}
		
		used = true;
		if (itemData.itemType == GameItemType.HP) {
			unit.RecoveryHPPercent(null, itemData.value, 0);
		}
		
		if (itemData.itemType == GameItemType.SP) {
			unit.RecoverySP(null, itemData.value, 0);
		}
	}
	
	/// <summary>
	/// Searches all children, not only the "Entity Sprite" child that the base getter uses.
	/// </summary>
	public override Animator animator {
		get {
			if (null == _animator) {
				_animator = GetComponentInChildren<Animator>();
			}
			return this._animator;
		}
	}
}
