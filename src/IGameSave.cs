/// <summary>
/// An object that writes itself to a JSON string and reads itself back from one.
/// </summary>
public interface IGameSave
{
	void FromJson(string json);
	string ToJson();
}
