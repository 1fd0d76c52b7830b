/*
 * Each LateUpdate places this object at a Unit's CenterPosition plus offset, either in world space
 * or mapped through GameUtil.worldToUIPoint, and can also turn it to face along the unit's
 * Direction. The target and the rotation flag are inspector fields that properties also expose for
 * runtime changes.
 */
using UnityEngine;

public class FollowUnit : MonoBehaviour
{
	public enum FollowType
	{
		FollowTypeWorldToWorld,
		FollowTypeWorldToUI,
	}
	
	[SerializeField]
	private Unit targetUnit;
	private Transform targetTransform;
	
	public FollowType followType;
    [SerializeField]
    private bool followDirection;
	public Vector3 offset = Vector3.zero;
	
	
    public Unit TargetUnit
    {
        get { return targetUnit; }
        set { targetUnit = value; }
    }
    
    public bool FollowDirection
    {
        get { return followDirection; }
        set { followDirection = value; }
    }
	
    void LateUpdate()
    {
        if(targetUnit)
        {
	        switch (followType)
	        {
	            case FollowType.FollowTypeWorldToWorld:
	                transform.position = targetUnit.CenterPosition + offset;
	                break;
	
	            case FollowType.FollowTypeWorldToUI:
	                transform.position = GameUtil.worldToUIPoint(targetUnit.CenterPosition + offset);
	                break;
	
	            default:
	                transform.position = targetUnit.CenterPosition + offset;
	                break;
	        }
	
	        if (followDirection)
	        {
                // Rotates the local up axis onto Direction, so up points along the unit's facing;
                // with the flag off, the rotation is left as it was.
                Quaternion rotation = Quaternion.FromToRotation(Vector3.up, targetUnit.Direction);
                transform.rotation = rotation;
	        }
		}
    }
}
