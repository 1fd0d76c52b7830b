using System;

/// <summary>
/// Marks a field that holds a set of bits, and names the flags enum whose members the bits are.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BitMaskAttribute : Attribute
{
	public Type propType;

	public BitMaskAttribute(Type aType)
	{
		propType = aType;
	}
}
