using UnityEngine;

/// <summary>
/// A callback told which object sent the event.
/// </summary>
public delegate void CallBackVoid(GameObject go);
