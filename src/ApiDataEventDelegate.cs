/// <summary>
/// A listener told which kind of API data has changed (see AppManager.AddChangeDataEvent).
/// </summary>
public delegate void ApiDataEventDelegate(ApiChangeEventType eventType);
