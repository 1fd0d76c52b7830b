/*
 * Screen-edge wall. On Awake it derives, from its side, a normal pointing away from that edge, a
 * direction along the edge, and a 200-unit segment p1 to p2 centred on its position.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
	public enum Type
	{
		Left = 1,
		Right,
		Top,
		Bottom
	}

	public Type type;

	public Vector3 normal;

	public Vector3 line;

	public Vector3 p1;

	public Vector3 p2;

	private void Awake()
	{
		Vector3 position = base.transform.position;
		switch (type)
		{
		case Type.Left:
			// For Left the normal points right, and p1 and p2 lie 100 units below and above the
			// wall's position.
			normal = Vector3.right;
			line = Vector3.down;
			p1 = position + Vector3.down * 100f;
			p2 = position - Vector3.down * 100f;
			break;
		case Type.Right:
			normal = Vector3.left;
			line = Vector3.up;
			p1 = position + Vector3.up * 100f;
			p2 = position - Vector3.up * 100f;
			break;
		case Type.Top:
			normal = Vector3.down;
			line = Vector3.left;
			p1 = position + Vector3.left * 100f;
			p2 = position - Vector3.left * 100f;
			break;
		case Type.Bottom:
			normal = Vector3.up;
			line = Vector3.right;
			p1 = position + Vector3.right * 100f;
			p2 = position - Vector3.right * 100f;
			break;
		default:
			// A type of 0, the default for the serialized field, matches no member; only normal is
			// reset, and line, p1 and p2 keep their inspector values.
			normal = Vector3.zero;
			break;
		}
	}
}
