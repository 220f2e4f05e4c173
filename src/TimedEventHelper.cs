/*
 * A selectable bar in the SongEditor timeline for a single timed event. It is positioned by
 * anchors from its event's start and action times as fractions of the song length, and moved down
 * by its rail. Selecting it sets the editor's selection. Dragging the body shifts the action time,
 * and drags on the left or right edge handles, forwarded by TimedEventLengthHelper, change the
 * duration.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TimedEventHelper : Selectable,IDragHandler
{
    public SongEditor Manager;
    public int Id;
    MiniGameTimedEvent eventToDisplay;
    public int Rail;

    public GameObject LeftDrag;
    public GameObject RightDrag;

    /// <summary>
    /// The getter looks the event up by Id in the song's list on first use and then keeps the
    /// reference.
    /// </summary>
    public MiniGameTimedEvent EventToDisplay
    {

        set
        {
            Id = value.Id;
            eventToDisplay = Manager.Song.SongEvents.Find(x => x.Id == Id);
            UpdateSelf();
        }
        get
        {
            if (eventToDisplay == null)
            {
                eventToDisplay = Manager.Song.SongEvents.Find(x => x.Id == Id);
            }
            return eventToDisplay;
        }

    }

    public float ActionTime
    {
        get { return EventToDisplay.ActionTime; }
    }
    public float Duration
    {
        get { return EventToDisplay.Duration; }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        Manager.EventToEdit = EventToDisplay.Id;
        Manager.InfoPanel.UpdateText();
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    /// <summary>
    /// The delta is the pointer's screen fraction minus the bar's transform x over the screen
    /// width, which the editor scales into seconds.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        float relativePosition = Input.mousePosition.x / Screen.width;
        RectTransform tempTransform = GetComponent<RectTransform>();
        Vector3 position = tempTransform.position / Screen.width;
        float delta = relativePosition - position.x;
        Manager.EditEventActionTime(delta);
        UpdateSelf();

    }

    /// <summary>
    /// Which edge moved is told apart by the object being dragged. The editor selection is set
    /// after the edit.
    /// </summary>
    public void EdgeDrag(PointerEventData eventData)
    {
        if (eventData.pointerDrag == LeftDrag)
        {
            LeftDragEvent(eventData);
			Manager.EventToEdit = EventToDisplay.Id;
        }
        if(eventData.pointerDrag == RightDrag)
        {
            RightDragEvent(eventData);
			Manager.EventToEdit = EventToDisplay.Id;
        }

        if (eventData.pointerDrag != RightDrag && eventData.pointerDrag != LeftDrag)
        {
            Debug.LogWarning("issues with on drag", this);
        }

        UpdateSelf();
    }

    /// <summary>
    /// The same delta goes to both the action time and the duration, so action time minus duration
    /// stays where it was and only the right edge moves, before snapping.
    /// </summary>
    void RightDragEvent(PointerEventData eventData)
    {
        float relativeActionTimePosition = Input.mousePosition.x / Screen.width;
        RectTransform tempTransform = GetComponent<RectTransform>();

        float position = tempTransform.anchorMax.x;
        float delta = relativeActionTimePosition - position; 

        Manager.EditEventDuration(EventToDisplay.Id, delta, delta);
    }

    /// <summary>
    /// The delta is negated, so dragging the left edge leftwards gives a positive change and
    /// lengthens the bar.
    /// </summary>
    void LeftDragEvent(PointerEventData eventData)
    {
        float relativeActionTimePosition = Input.mousePosition.x / Screen.width;
        RectTransform tempTransform = GetComponent<RectTransform>();

        float position = tempTransform.anchorMin.x;
        float delta = relativeActionTimePosition - position; 

        Manager.EditEventDuration(EventToDisplay.Id, -1.0f * delta);
    }

    /// <summary>
    /// Anchors are fractions of the song length, with offsets zeroed so that the rect matches them
    /// exactly. Each bar is 0.02 tall, and each rail sits 0.02 lower: rail 0 spans 0.48 to 0.5 and
    /// rail 2 spans 0.44 to 0.46.
    /// </summary>
    public void UpdateSelf()
    {

        float rightEdge = EventToDisplay.ActionTime / Manager.Song.SongAudio.length;
        float leftEdge = EventToDisplay.StartTime / Manager.Song.SongAudio.length;
        RectTransform tempTransform = GetComponent<RectTransform>();
        tempTransform.anchorMax = new Vector2(rightEdge, 0.5f - 0.02f * Rail);
        tempTransform.anchorMin = new Vector2(leftEdge, 0.48f - 0.02f * Rail);
        tempTransform.offsetMin = tempTransform.offsetMax = Vector2.zero;
   }
}
