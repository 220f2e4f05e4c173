/*
 * An editor for a song's timed events, drawing each event as a bar across a panel whose width
 * stands for the song's length. Bars that overlap are stacked onto lower rails. The selected
 * event's helper survives redraws, so that a drag in progress keeps its object, while all others
 * are destroyed and rebuilt on every UpdateDisplay. Edits arrive as screen-fraction deltas or as
 * beat values, are converted to seconds, and some are snapped to a half-beat grid. On disable, all
 * action times are snapped, the events are sorted by action time and their Ids are renumbered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SongEditor : MonoBehaviour
{
    private const int LEFT_MOUSE_BUTTON = 0;
    private const int RIGHT_MOUSE_BUTTON = 1;
    private const int LABEL_HEIGHT = 20;
    private const int LABEL_WIDTH = 20;
    private const float SECONDS_IN_MINUTE = 60.0f;

    public SongObject Song;

    public Image SamplesImageUI;
    public SelectedEvenInfoPanel InfoPanel;
    public GameObject TimedEventHelper;
    public GameObject TimedEventsPanel;

    /// <summary>
    /// The Id of the selected event, or -1 when nothing is selected.
    /// </summary>
    public int EventToEdit;

    public List<TimedEventHelper> EventHelperList;

    void Awake()
    {
        if (Song.SamplesImage != null)
            SamplesImageUI.sprite = Song.SamplesImage;

        EventToEdit = -1;
        if (Song.SongEvents == null)
        {
            InitTest();
        }

        UpdateDisplay();

    }

    /// <summary>
    /// Snaps every action time to the half-beat grid and sorts the events by it, then sets each Id
    /// to the event's list index, so the Ids end up running 0, 1, 2… in time order.
    /// </summary>
    void OnDisable()
    {

        Song.SongEvents.ForEach(x=> x.ActionTime =AlignToNearestBeat(x.ActionTime));
        Song.SongEvents = Song.SongEvents.OrderBy(x => x.ActionTime).ToList();
        Song.SongEvents.ForEach(x => x.Id = Song.SongEvents.IndexOf(x));
    }

    /// <summary>
    /// The selected event is skipped here because ClearDisplay keeps its existing helper in
    /// EventHelperList.
    /// </summary>
    public void UpdateDisplay()
    {

        ClearDisplay();

        Song.SongEvents.ForEach(x =>
        {
            if (x.Id != EventToEdit)
            {
                AddHelperDisplay(x);
            }
        });
        InfoPanel.UpdateText();
    }

    /// <summary>
    /// Children of the panel must all carry a TimedEventHelper, or ThrowIfNull fires.
    /// </summary>
    void ClearDisplay()
    {

        EventHelperList = new List<TimedEventHelper>();

        foreach (Transform t in TimedEventsPanel.transform)
        {
            TimedEventHelper helper = t.GetComponent<TimedEventHelper>();
            helper.ThrowIfNull("------>EventHelperNull");


            if (helper.Id != EventToEdit)
            {
                Destroy(t.gameObject);
            }
            else
            {
                EventHelperList.Add(helper);
            }

        }

    }

    /// <summary>
    /// Treats each bar as the closed interval from action time minus duration up to action time.
    /// Bars on the same rail conflict when any endpoint of one lies inside the other, so bars that
    /// only touch also conflict.
    /// </summary>
    bool EventConflict(TimedEventHelper a, TimedEventHelper b)
    {

        float a_Start = a.ActionTime - a.Duration;
        float a_End = a.ActionTime;

        float b_Start = b.ActionTime - b.Duration;
        float b_End = b.ActionTime;

        if (a.Rail == b.Rail)
        {
            if (a_Start >= b_Start && a_Start <= b_End)
            {
                return true;
            }
            else if (a_End >= b_Start && a_End <= b_End)
            {
                return true;
            }
            else if (b_Start >= a_Start && b_Start <= a_End)
            {
                return true;
            }
            else if (b_End >= a_Start && b_End <= a_End)
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// For example, if the bar overlaps placed bars on rails 0 and 1 but nothing on rail 2, it gets
    /// rail 2. The kept selected helper is in the list, so new bars also step around it.
    /// </summary>
    int GetHelperRail(TimedEventHelper helper)
    {

        // Rails start at 0 and move down while the bar overlaps any already placed bar on its rail.
        helper.Rail = 0;

        while (EventHelperList.Exists(other => EventConflict(helper, other)))
        {
            helper.Rail++;
        }
        return helper.Rail;
    }

    void AddHelperDisplay(MiniGameTimedEvent e)
    {

        GameObject helperObject = Instantiate(TimedEventHelper);

        helperObject.transform.SetParent(TimedEventsPanel.transform, true);

        TimedEventHelper helper = helperObject.GetComponent<TimedEventHelper>();
        helper.Id = e.Id;
        helper.Manager = this;
        helper.Rail = GetHelperRail(helper);
        EventHelperList.Add(helper);
        helper.UpdateSelf();


    }

    void InitTest()
    {
        Song.SongEvents = new List<MiniGameTimedEvent>();
        for (var i = 0; i < 10; i++)
        {
            AddTimedEvent(6.0f * i + 6.0f);
        }
    }

    void AddTimedEvent(float time)
    {
		Debug.LogError ("This is broken, import from spreadsheet instead");
    }

    public void RemoveTimedEvent()
    {
        if (EventToEdit == -1)
        {
            Debug.Log("Nothing Selected");
            return;
        }
        var EventToRemove = Song.SongEvents.Find(x => x.Id == EventToEdit);
        EventToRemove.ThrowIfNull("EventToRemove");

        Song.SongEvents.Remove(EventToRemove);

        EventToEdit = -1;

        UpdateDisplay();
    }

    /// <summary>
    /// The delta is a fraction of the screen width and is scaled by the song length. This action
    /// time is not snapped here, only later in OnDisable.
    /// </summary>
    public void EditEventActionTime(float delta)
    {

        float deltaToEditStartTime = delta * Song.SongAudio.length;

        var toChange = Song.SongEvents.Find(x => x.Id == EventToEdit);
        toChange.ThrowIfNull("toChange");
        toChange.ActionTime += deltaToEditStartTime;      
        UpdateDisplay();
    }

    /// <summary>
    /// Both deltas are screen fractions scaled by the song length. The new action time and the new
    /// duration are each snapped to the half-beat grid.
    /// </summary>
    public void EditEventDuration(int eventId, float durationDeltaInScreenSpace, float deltaAction = 0)
    {

        float deltaToEditActionTime = deltaAction * Song.SongAudio.length;
        float deltaToEditDuration = durationDeltaInScreenSpace * Song.SongAudio.length;

        var toChange = Song.SongEvents.Find(x => x.Id == eventId);
        toChange.ThrowIfNull("toChange");

        float alignedActionTime = AlignToNearestBeat(toChange.ActionTime + deltaToEditActionTime);
        toChange.ActionTime =  alignedActionTime;

        float alignedDuration = AlignToNearestBeat(toChange.Duration + deltaToEditDuration);
        toChange.Duration = alignedDuration;
        UpdateDisplay();
    }

    /// <summary>
    /// Takes beats and stores seconds. Clearing the selection for the redraw makes UpdateDisplay
    /// rebuild the selected bar at its new place too, and the selection is then restored.
    /// </summary>
    public void EditEventOnBeat(float newDurationBeat,float newActionTimeBeat)
    {

        var toChange = Song.SongEvents.Find(x => x.Id == EventToEdit);
        toChange.ThrowIfNull("toChange");

        toChange.ActionTime = ConvertBeatToTime(newActionTimeBeat);
        toChange.Duration = ConvertBeatToTime(newDurationBeat);

        int selectedEvent = EventToEdit;
        EventToEdit = -1;

        UpdateDisplay();

        EventToEdit = selectedEvent;
      
    }

    /// <summary>
    /// Rounds to the nearest half beat. At 120 bpm a half beat is 0.25 s, so 1.13 s becomes 4.52
    /// half beats, rounds to 5 and comes back as 1.25 s.
    /// </summary>
    float AlignToNearestBeat(float time)
    {
        float SECONDS_IN_HALF_BEAT = SECONDS_IN_MINUTE / (Song.bpm * 2);
        float relativeTime = time / SECONDS_IN_HALF_BEAT;
        float roundedBeats = Mathf.Round(relativeTime);
        return SECONDS_IN_HALF_BEAT * roundedBeats;
        
    }

    float ConvertBeatToTime(float beat)
    {
        float SECONDS_IN_BEAT = SECONDS_IN_MINUTE / Song.bpm;
        float timeForBeats = beat * SECONDS_IN_BEAT;
        return timeForBeats;
    
    }

    float ConvertTimeToBeat(float time)
    {
       
        float SECONDS_IN_BEAT = SECONDS_IN_MINUTE / Song.bpm;
        float beat = time / SECONDS_IN_BEAT;
       return beat;
  

    }

    /// <summary>
    /// Seeds the event Id counter with the current event count.
    /// </summary>
    void Start()
    {
        MiniGameTimedEvent.IDS = Song.SongEvents.Count();
    }

    void Update()
    {

        if (Input.GetMouseButtonDown(RIGHT_MOUSE_BUTTON))
        {
            DoRightClick();
        }
    }

    void DoRightClick()
    {

        // The click's horizontal screen fraction maps straight to a time along the song. For
        // example, the middle of the screen is half the song length.
        float relativePosition = Input.mousePosition.x / Screen.width;

        AddTimedEvent(relativePosition * Song.SongAudio.length);
    }


}
