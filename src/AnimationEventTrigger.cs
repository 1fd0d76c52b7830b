using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives the animation event put at the end of a clip and runs the onAnimationEnd delegates.
/// </summary>
public class AnimationEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onAnimationEnd = new List<EventDelegate>();

	// Called by the clip's animation event.
	public void OnAnimationEnd()
	{
		EventDelegate.Execute(onAnimationEnd);
	}
}
