/*
 * Each LateUpdate, after targets have moved in Update, places this object at the target's position
 * plus offset, either in world space or mapped through GameUtil.worldToUIPoint. The object stays
 * put while the target is unset or destroyed.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour
{
    public enum FollowType
    {
        FollowTypeWorldToWorld,
        FollowTypeWorldToUI,
    }

    public GameObject targetObject;
    public FollowType followType;
    public Vector3 offset = Vector3.zero;

    void LateUpdate()
    {
		if(targetObject)
		{
	        switch (followType)
	        {
	            case FollowType.FollowTypeWorldToWorld:
	                transform.position = targetObject.transform.position + offset;
	                break;

	            case FollowType.FollowTypeWorldToUI:
                    transform.position = GameUtil.worldToUIPoint(targetObject.transform.position + offset);
	                break;

                // Any other enum value falls back to world-space following.
                default:
                    transform.position = targetObject.transform.position + offset;
		            break;
	        }
	    }
    }
}
