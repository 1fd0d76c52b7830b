using System;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A position or direction on the field as two plain floats, for JSON (room packets and saves).
/// It converts to a Vector3 with z 0.
/// </summary>
[Serializable]
public class Vector2Serialize
{
	public float x;
	public float y;

	[JsonConstructor]
	public Vector2Serialize(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public Vector2Serialize(Vector3 vector) : this(vector.x, vector.y)
	{
	}

	public static implicit operator Vector3(Vector2Serialize value)
	{
		return new Vector3(value.x, value.y, 0f);
	}
}
