/*
 * Declares an event type enum nested inside an otherwise empty component.
 */
using UnityEngine;

public class BasicAnimation : MonoBehaviour {

	public enum AnimationEventType {
		AnimationNone = 0x00,
		AnimationStart = 0x01,
		AnimationEnd = 0x02,
	};
}
