using System.Collections;

/// <summary>
/// A listener of GameEventManager; the manager runs the returned IEnumerator as a coroutine.
/// </summary>
public delegate IEnumerator GameEventDelegate(BaseEvent e);
