using UnityEngine;

/// <summary>
/// Fills the label beside it with the game text of findKey, with SetValue's value formatted into
/// it. Applied on Start, and by ApplyLableValue after findKey changes; without a text for the key
/// the label shows just the value, or keeps its text when there is none.
/// </summary>
public class UILocaleText : MonoBehaviour
{
	public string findKey;

	string value;

	void Start()
	{
		ApplyLableValue();
	}

	public void SetValue(string value)
	{
		this.value = value;
		ApplyLableValue();
	}

	public void ApplyLableValue()
	{
		UILabel label = GetComponent<UILabel>();
		string text = string.IsNullOrEmpty(findKey) ? null : Singleton<DataManager>.Instance.GetGameText(findKey);
		if(text == null)
		{
			if(value != null) label.text = value;
			return;
		}
		label.text = value != null ? string.Format(text, value) : text;
	}
}
