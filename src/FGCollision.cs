/*
 * Plain data record for one contact between two entities: its normal, point, relative velocity and
 * acceleration, and tangent.
 */
using UnityEngine;

public class FGCollision{

	public Entity entity2;
	public Entity entity1;
	public Vector3 collisionNormal;
	public Vector3 collisionPoint;

	public Vector3 relativeVelocity;
	public Vector3 relativeAcceleration;
	public Vector3 collisionTangent;

}
