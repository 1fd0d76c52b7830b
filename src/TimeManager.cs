using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The server's clock: Now is the last server time received plus the real time gone since. Also
/// pauses and resumes game time, and plays the slow-motion finish on Time.timeScale.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	const float SlowMotionScale = 0.2f;
	const float SlowMotionSeconds = 1.5f;

	static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	DateTime serverTime = DateTime.Now;
	float serverTimeRealtime = Time.realtimeSinceStartup;
	bool paused;
	float pausedTimeScale = 1f;

	public DateTime Now
	{
		get { return serverTime.AddSeconds(Time.realtimeSinceStartup - serverTimeRealtime); }
	}

	public void SetServerTimeNow(DateTime now)
	{
		serverTime = now;
		serverTimeRealtime = Time.realtimeSinceStartup;
	}

	public static long GetUnixTimestamp(DateTime utc)
	{
		return (long)(utc - UnixEpoch).TotalSeconds;
	}

	/// <summary>
	/// Stops game time; TimeResume gives back the scale it had.
	/// </summary>
	public void TimePause()
	{
		if(!paused)
			pausedTimeScale = Time.timeScale;
		paused = true;
		Time.timeScale = 0f;
	}

	public void TimeResume()
	{
		if(!paused)
			return;
		paused = false;
		Time.timeScale = pausedTimeScale;
	}

	// While paused, a new scale waits for TimeResume.
	void SetTimeScale(float scale)
	{
		if(paused)
			pausedTimeScale = scale;
		else
			Time.timeScale = scale;
	}

	/// <summary>
	/// Drops the time scale to slow motion and eases it back to normal over unscaled seconds.
	/// </summary>
	public void StartTimeScaleAnimation()
	{
		StopCoroutine("TimeScaleAnimation");
		StartCoroutine("TimeScaleAnimation");
	}

	IEnumerator TimeScaleAnimation()
	{
		float start = Time.unscaledTime;
		float t = 0f;
		while(t < 1f)
		{
			t = Mathf.Clamp01((Time.unscaledTime - start) / SlowMotionSeconds);
			SetTimeScale(SlowMotionScale + (1f - SlowMotionScale) * t * t);
			yield return null;
		}
	}
}
