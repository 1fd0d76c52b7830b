using UnityEngine;

/// <summary>
/// The settings asset: AppConfig with its version (acv); AppManager takes an exported copy only
/// when its acv is higher.
/// </summary>
public class AppConfigs : ScriptableObject
{
	public int acv;
	public AppConfig appConfig;
}
