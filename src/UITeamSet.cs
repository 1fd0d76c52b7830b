/*
 * Shows a team as three unit slots. Awake uses the slot children named ui_unit_slot_00..02 from
 * the prefab, or takes a pooled slot when a child is missing, and places them at x = −170, 0 and
 * 170. Taps report the slot index through onClickUnit, and long presses open unit detail.
 * OnDestroy returns every non-null slot to the pool, including slots found as prefab children.
 */
using UnityEngine;

public class UITeamSet : MonoBehaviour
{
    public const string PrefabPath = "prefabs/GNBUnit/ui_teamset";

    UIUnitSlot[] arrUnitSlot = new UIUnitSlot[3];
    
	public System.Action<UITeamSet, int> onClickUnit = null;

	void Awake ()
	{
		GameObject unitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

        Transform trans = transform.FindChild("ui_unit_group");
        GameObject goParent = trans.gameObject;

        for (int i = 0; i < arrUnitSlot.Length; i++)
        {
            string slotName = string.Format("ui_unit_slot_{0:00}", i);

            Transform trSlot = trans.FindChild(slotName);

            // A pooled slot is parented here with its position and scale reset. It gets a
            // UIDragScrollView if it lacks one, so drags on it scroll an enclosing view.
            // MarkParentAsChanged lets NGUI widgets find their new panel.
            if (trSlot == null)
            {
                UIUnitSlot unitSlot = UIUnitSlot.unitSlotPool.Get();

                unitSlot.transform.parent = goParent.transform;
                unitSlot.transform.localPosition = Vector3.zero;
                unitSlot.transform.localScale = Vector3.one;
                if (unitSlot.gameObject.GetComponent<UIDragScrollView>() == null)
                    unitSlot.gameObject.AddComponent<UIDragScrollView>();

                NGUITools.MarkParentAsChanged(unitSlot.gameObject);

                arrUnitSlot[i] = unitSlot;
            }
            else
            {
                arrUnitSlot[i] = trSlot.GetComponent<UIUnitSlot>();
            }

            arrUnitSlot[i].name = slotName;
            arrUnitSlot[i].onClick = OnClickUnitIcon;
            arrUnitSlot[i].onLongClick = OnLongClickUnitIcon;
            arrUnitSlot[i].transform.localPosition = new Vector3(i * 170 - 170, 0);
        }
	}

    //추가 (destroy 안됨. pool에 의해 반납하므로. 상점 등 미리 풀링하는 경우를 대비한 방어코드.)
    void OnDestroy()
    {
        if(!AppManager.IsApplicationQuitting)
        {
            for (int i = 0; i < arrUnitSlot.Length; i++)
            {
                if (arrUnitSlot[i] != null)
                {
                    // Unparenting first keeps the slot from being destroyed along with this object
                    // once it is back in the pool.
                    arrUnitSlot[i].transform.parent = null;
                    UIUnitSlot.unitSlotPool.Release(arrUnitSlot[i]);
                    arrUnitSlot[i] = null;
                }
            }
        }
    }

	/// <summary>
	/// The index must be 0–2, or the array access throws.
	/// </summary>
	public UserCharacter GetTeamUnit(int index)
	{
		return arrUnitSlot[index].userCharacter;
	}

	public void SetTeamUnit(int index, UserCharacter character)
	{
		arrUnitSlot[index].SetUserCharacter(character);
	}

    /// <summary>
    /// Matches by char_id rather than uid, so any copy of the same character counts. The argument
    /// must be non-null.
    /// </summary>
    public bool CheckSameUnit(UserCharacter character)
    {
		for (int i = 0; i < arrUnitSlot.Length; i++)
        {
			if (arrUnitSlot[i].userCharacter != null && arrUnitSlot[i].userCharacter.char_id == character.char_id)
                return true;
        }

        return false;
    }

    /// <summary>
    /// 유닛 클릭
    /// </summary>
    /// <param name="item"></param>
    void OnClickUnitIcon(UIUnitSlot item)
    {
        if (onClickUnit == null)
            return;

        // The slot's index is found by reference comparison, so callers receive a position 0–2
        // rather than the slot itself.
        for (int i = 0; i < arrUnitSlot.Length; i++)
        {
            if (arrUnitSlot[i] == item)
            {
                onClickUnit(this, i);
                break;
            }
        }
    }

    /// <summary>
    /// 상세보기
    /// </summary>
    /// <param name="item"></param>
    void OnLongClickUnitIcon(UIUnitSlot item)
    {
        if (item.userCharacter != null)
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1);
            item.ShowUnitDetail(false);
        }
    }
}
