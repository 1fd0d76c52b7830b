using System;
using UnityEngine;

/// <summary>
/// Per-object touch callbacks without the sender: NGUI's OnClick, OnPress and OnDrag messages of
/// the object are passed on to onClick, onPress and onDrag.
/// </summary>
public class FGEventListener : MonoBehaviour
{
	public Action onClick;
	public Action<bool> onPress;
	public Action<Vector2> onDrag;

	/// <summary>
	/// The listener of go, added when it has none.
	/// </summary>
	public static FGEventListener Get(GameObject go)
	{
		FGEventListener listener = go.GetComponent<FGEventListener>();
		if(listener == null) listener = go.AddComponent<FGEventListener>();
		return listener;
	}

	void OnClick()
	{
		if(onClick != null) onClick();
	}

	void OnPress(bool isPressed)
	{
		if(onPress != null) onPress(isPressed);
	}

	void OnDrag(Vector2 delta)
	{
		if(onDrag != null) onDrag(delta);
	}
}
