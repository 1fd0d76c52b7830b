using UnityEngine;

/// <summary>
/// Setting a transform's local position or scale from three numbers, and one coordinate of a
/// position.
/// </summary>
public static class TransformExtension
{
	public static void SetLocalPosition(this Transform transform, float x, float y, float z)
	{
		transform.localPosition = new Vector3(x, y, z);
	}

	public static void SetLocalScale(this Transform transform, float x, float y, float z)
	{
		transform.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// Sets z on the caller's vector itself.
	/// </summary>
	public static void SetZ(ref this Vector3 vector, float z)
	{
		vector.z = z;
	}
}
