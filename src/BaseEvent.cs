/// <summary>
/// An event that GameEventManager sends to the listeners of its name, with an int and a bool for
/// the values that go with it.
/// </summary>
public class BaseEvent
{
	public string eventName;
	public int intParameter;
	public bool boolParameter;

	public BaseEvent()
	{
	}

	public BaseEvent(string eventName)
	{
		this.eventName = eventName;
	}
}
