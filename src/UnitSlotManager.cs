using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The scene's keeper of freed unit slots: a freed slot is parked, hidden, under the manager so it
/// outlives the screen that used it, and a destroyed slot is forgotten. Instance is null while the
/// scene has no manager; slots then report nothing.
/// </summary>
public class UnitSlotManager : MonoBehaviour
{
	public static UnitSlotManager Instance { get; private set; }

	readonly List<Transform> freeSlotList = new List<Transform>();

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if(Instance == this)
		{
			Instance = null;
		}
	}

	public void FreeUnitSlot(Transform slot)
	{
		slot.parent = transform;
		slot.gameObject.SetActive(false);
		if(!freeSlotList.Contains(slot))
		{
			freeSlotList.Add(slot);
		}
	}

	public void DestoryUnitSlot(Transform slot)
	{
		freeSlotList.Remove(slot);
	}
}
