using UnityEngine;

/// <summary>
/// How much taller the screen is than the design screen (AppManager.DevWidth x DevHeight) when
/// the UI keeps its design width; 1 for a screen as tall or wider.
/// </summary>
public class CameraResolution
{
	public static float GetAspectScreen()
	{
		float screenRatio = (float)Screen.height / Screen.width;
		float devRatio = (float)AppManager.DevHeight / AppManager.DevWidth;
		return Mathf.Max(1f, screenRatio / devRatio);
	}
}
