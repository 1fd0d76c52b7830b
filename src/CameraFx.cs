/*
 * Forwards shake requests to CameraExtension in four variants. Each parameterless method uses a
 * fixed duration (0.5, or 2 for ShakeBig), and its twin ending in 2 takes the duration from the
 * caller.
 */
using UnityEngine;

public class CameraFX : MonoBehaviour {
	public void ShakeCamera(){
		CameraExtension.Shake(0.5f, 0.1f, 0.06f); 
	}
	public void ShakeCamera2(float duration){
		CameraExtension.Shake(duration, 0.1f, 0.06f); 
	}
	public void ShakeCameraSmallSmall(){
		CameraExtension.ShakeSmallSmall(0.5f); 
	}
	public void ShakeCameraSmallSmall2(float duration){
		CameraExtension.ShakeSmallSmall(duration); 
	}
	public void ShakeCameraSmall(){
		CameraExtension.ShakeSmall(0.5f); 
	}
	public void ShakeCameraSmall2(float duration){
		CameraExtension.ShakeSmall(duration); 
	}
	public void ShakeCameraBig(){
		CameraExtension.ShakeBig(2f);
	}
	
	public void ShakeCameraBig2(float duration){
		CameraExtension.ShakeBig(duration);
	}
}
