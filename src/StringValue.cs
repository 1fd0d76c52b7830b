using System;
using System.Reflection;

/// <summary>
/// Gives an enum member a string, read back with GetString (for example the name of the class a
/// skill type is made with).
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class StringValue : Attribute
{
	private string value;

	public StringValue(string value)
	{
		this.value = value;
	}

	/// <summary>
	/// Null for a value that is no named member or has no StringValue.
	/// </summary>
	public static string GetString(Enum value)
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		if (field == null)
		{
			return null;
		}
		StringValue[] attributes = (StringValue[])field.GetCustomAttributes(typeof(StringValue), false);
		return attributes.Length > 0 ? attributes[0].value : null;
	}
}
