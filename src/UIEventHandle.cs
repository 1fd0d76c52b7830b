/*
 * Turns OnFinished, OnSubmit and OnSelect messages received by its GameObject into optional
 * callbacks that receive that object; GetComponent returns the existing handle or adds one.
 */
using UnityEngine;

public class UIEventHandle : MonoBehaviour {
	
	public object parameter;

	public CallBackVoid onFinished;
	public CallBackVoid onSubmit;
	public CallBackBool onSelect;
	
	void OnFinished()
	{
		if (onFinished != null)
			onFinished(this.gameObject);
	}
	
	void OnSubmit()
	{
		if (onSubmit != null)
			onSubmit(this.gameObject);
	}
	
	void OnSelect(bool selected)
	{
		if (onSelect != null)
			onSelect(this.gameObject, selected);
	}
	
	public static UIEventHandle GetComponent(GameObject go)
	{
		UIEventHandle handle = go.GetComponent<UIEventHandle>();
		if (handle == null) handle = go.AddComponent<UIEventHandle>();
		return handle;
	}
}
