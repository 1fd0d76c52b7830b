using UnityEngine;

/// <summary>
/// A callback told which object sent the event and its on/off state.
/// </summary>
public delegate void CallBackBool(GameObject go, bool state);
