using UnityEngine;

/// <summary>
/// Watches a request's progress: it times out when the progress has not changed for the given
/// number of real seconds.
/// </summary>
public class FGTimeOut
{
	float lastProgress;
	float lastChangeTime;

	public void init()
	{
		lastProgress = 0f;
		lastChangeTime = Time.realtimeSinceStartup;
	}

	public bool isTimeout(float progress, float seconds)
	{
		if(progress != lastProgress)
		{
			lastProgress = progress;
			lastChangeTime = Time.realtimeSinceStartup;
			return false;
		}
		return Time.realtimeSinceStartup - lastChangeTime > seconds;
	}
}
