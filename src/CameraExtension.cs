using System.Collections;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Shakes and zooms of the main camera. It lives on the main camera: zooms tween the camera's
/// resting position and orthographic size with HOTween, and shakes add a random offset to that
/// position for a while.
/// </summary>
public class CameraExtension : MonoBehaviour
{
	static CameraExtension current;

	Camera cam;
	float defaultSize;
	Vector3 restPosition;
	Vector3 shakeOffset;
	Coroutine shaking;

	static CameraExtension Current
	{
		get
		{
			Camera main = Camera.main;
			if(current == null || current.cam != main)
			{
				current = main.GetComponent<CameraExtension>();
				if(current == null)
					current = main.gameObject.AddComponent<CameraExtension>();
			}
			return current;
		}
	}

	/// <summary>
	/// The main camera's transform.
	/// </summary>
	public static Transform MyTransform
	{
		get { return Current.transform; }
	}

	void Awake()
	{
		cam = GetComponent<Camera>();
		defaultSize = cam.orthographicSize;
		restPosition = transform.position;
	}

	void LateUpdate()
	{
		transform.position = restPosition + shakeOffset;
	}

	/// <summary>
	/// Moves the camera by up to amount in x and y, to a new random place every interval seconds,
	/// for duration seconds.
	/// </summary>
	public static void Shake(float duration, float amount, float interval)
	{
		CameraExtension ext = Current;
		if(ext.shaking != null)
			ext.StopCoroutine(ext.shaking);
		ext.shaking = ext.StartCoroutine(ext.ShakeRoutine(duration, amount, interval));
	}

	public static void ShakeSmallSmall(float duration)
	{
		Shake(duration, 0.03f, 0.06f);
	}

	public static void ShakeSmall(float duration)
	{
		Shake(duration, 0.05f, 0.06f);
	}

	public static void ShakeBig(float duration)
	{
		Shake(duration, 0.2f, 0.06f);
	}

	/// <summary>
	/// Moves the camera over target (x, y) in moveTime and magnifies the view zoom times (its
	/// starting orthographic size over zoom) in zoomTime; ZoomCamera(Vector3.zero, 1, ...) goes back.
	/// </summary>
	public static void ZoomCamera(Vector3 target, float zoom, float moveTime, float zoomTime, EaseType moveEase, EaseType zoomEase)
	{
		CameraExtension ext = Current;
		HOTween.Kill(ext);
		HOTween.Kill(ext.cam);
		Vector3 position = new Vector3(target.x, target.y, ext.restPosition.z);
		HOTween.To(ext, moveTime, new TweenParms().Prop("restPosition", position).Ease(moveEase));
		HOTween.To(ext.cam, zoomTime, new TweenParms().Prop("orthographicSize", ext.defaultSize / zoom).Ease(zoomEase));
	}

	IEnumerator ShakeRoutine(float duration, float amount, float interval)
	{
		float end = Time.time + duration;
		while(Time.time < end)
		{
			shakeOffset = new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0f);
			yield return new WaitForSeconds(interval);
		}
		shakeOffset = Vector3.zero;
		shaking = null;
	}
}
