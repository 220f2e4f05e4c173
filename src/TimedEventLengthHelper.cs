/*
 * Forwards drags on an edge handle to its TimedEventHelper, which tells from pointerDrag which
 * edge is moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TimedEventLengthHelper : MonoBehaviour, IDragHandler
{
   public TimedEventHelper Manager;

    public void OnDrag(PointerEventData eventData)
    {
        Manager.EdgeDrag(eventData);
    }


}
