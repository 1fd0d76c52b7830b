using System;

/// <summary>
/// Marks a private field that the scene or prefab fills, like UnityEngine.SerializeField.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SerializeThisAttribute : Attribute
{
}
