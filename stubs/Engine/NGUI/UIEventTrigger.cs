// Stand-in for NGUI's UIEventTrigger: lists of EventDelegates that UICamera.Notify runs on touch events.
using System.Collections.Generic;

public class UIEventTrigger : UnityEngine.MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();

    void OnClick() { EventDelegate.Execute(onClick); }
}
