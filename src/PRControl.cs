/*
 * Each frame, including in the editor, copies the public projection settings onto the attached
 * camera and labels the screen size.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
[ExecuteInEditMode]
public class PRControl : MonoBehaviour {
	Camera recordCamera;

	public bool isOrthographic;

	public int orthographicSize = 300;
	public int fieldView = 60;

	void Start () {
		recordCamera = GetComponent<Camera>();
		// Mode is read from the camera, not pushed, so the camera's starting value wins.
		isOrthographic = recordCamera.orthographic;
		recordCamera.orthographicSize = orthographicSize;
		recordCamera.fieldOfView = fieldView;
	}
	
	void Update () {
		recordCamera.orthographic = isOrthographic;
		recordCamera.orthographicSize = orthographicSize;
		recordCamera.fieldOfView = fieldView;
	}

	void OnGUI()
	{
		GUILayout.Label ("Screen size : "+Screen.width+","+Screen.height);
	}


}
