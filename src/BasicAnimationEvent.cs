/*
 * Holds one tagged animation event with string, int and float parameters: Awake sets the type to
 * AnimationNone and the tag to "none", and ToString joins tag, type and the three parameters with
 * underscores.
 */
using UnityEngine;

[System.Serializable]
public class BasicAnimationEvent : MonoBehaviour {

	public string stringParameter { get; set; }
	public int intParameter { get; set; }
	public float floatParameter { get; set; }

	public string eventTag { get; set; }

	public EventType type { get; set; }

	void Awake()
	{
		type = EventType.AnimationNone;
		eventTag = "none";
	}

	public override string ToString ()
	{
		return eventTag + "_" + type.ToString() + "_" + stringParameter + "_" + intParameter + "_" + floatParameter;
	}

	public enum EventType {
		AnimationNone = 0x00,
		AnimationStart = 0x01,
		AnimationEnd = 0x02,
	};
}
