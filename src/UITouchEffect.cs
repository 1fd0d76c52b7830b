/*
 * Plays a touch effect at each left mouse press, placed through the first registered UICamera when
 * that camera accepts mouse input. Effects come from a pool of at most three animators, created
 * from a prefab as needed. A press while all three are playing shows nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITouchEffect : MonoBehaviour
{
    GameObject effect_prefab;
    private List<Animator> touchEffectList = new List<Animator>();

    void Start()
    {
        if (effect_prefab == null)
        {
            effect_prefab = ResourceHelper.LoadPrefab("UI/ef_touch_point");
        }
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && UICamera.list.size > 0)
        {
            var cam_ui = UICamera.list[0];

            if (cam_ui.useMouse)
            {
                Animator anim = GetReadyEffect();
                if (anim != null)
                {
                    anim.transform.position = cam_ui.cachedCamera.ScreenToWorldPoint(Input.mousePosition);
                    StartCoroutine(PlayEffect(anim));
                }
            }
        }
    }

	/// <summary>
	/// Reuses the first inactive animator. A new one is added only while fewer than three exist;
	/// otherwise null is returned.
	/// </summary>
	Animator GetReadyEffect()
    {
		
		Animator anim = null;
		for(int i=0; i<touchEffectList.Count; i++)
		{
			if(touchEffectList[i].gameObject.activeSelf == false)
			{
				anim = touchEffectList[i];				
				break;
			}
		}
		if(anim == null)
		{
			if(touchEffectList.Count < 3)
			{
				GameObject animObj = NGUITools.AddChild(gameObject, effect_prefab);
				anim = animObj.GetComponent<Animator>();
				touchEffectList.Add(anim);
			}
		}
		
        return anim;
    }

    System.Collections.IEnumerator PlayEffect(Animator animator)
    {
        animator.gameObject.SetActive(true);
        // Waits one frame so the animator has entered its state before its length is read; hiding
        // it afterwards returns it to the pool.
        yield return null;

        AnimatorStateInfo animatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(animatorStateInfo.length);
        animator.gameObject.SetActive(false);
    }
}
