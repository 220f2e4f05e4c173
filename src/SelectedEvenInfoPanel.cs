/*
 * Shows the selected song event's action and start times in beats and writes edited beat values
 * back through the SongEditor. Both fields are read as beats, and the new duration in beats is the
 * action beat minus the start beat.
 */
using UnityEngine;
using UnityEngine.UI;


public class SelectedEvenInfoPanel : MonoBehaviour
{
    public SongEditor Manager;

    public InputField ActionField;
    public InputField StartTimeField;

    public int EventId
    {
        get { return Manager.EventToEdit; }
    }

    public void UpdateText()
    {

        // An EventToEdit of -1 means nothing is selected, and the fields are left as they are.
        if (EventId == -1) { return; }

        var selectedEvent = Manager.Song.SongEvents.Find(x => x.Id == EventId);

        selectedEvent.ThrowIfNull("TimedEvent");

        ActionField.text = "" + GetBeat(selectedEvent.ActionTime);
        StartTimeField.text = "" + GetBeat(selectedEvent.StartTime);
    }

    /// <summary>
    /// Divides seconds by the length of one beat. For example, at 120 bpm 3 s is beat 6.
    /// </summary>
    float GetBeat(float time)
    {
        float beat = time / (60.0f /Manager.Song.bpm);
        return beat;
    }

    /// <summary>
    /// A start after the action is rejected. Equal values pass and give a duration of 0.
    /// </summary>
    void SetNewValues(float newStart, float newAction)
    {
        if(newStart > newAction)
        {
            Debug.LogError("invalid start time action time combination",this);
            return;
        }

        float newDuration = newAction - newStart;

        Manager.EditEventOnBeat(newDuration, newAction);     

    }

    public void OnSubmitButtonPressed()
    {
       // Text that is not a number is reported and changes nothing.
       float newStart, newAction;
       if (!float.TryParse(StartTimeField.text, out newStart) || !float.TryParse(ActionField.text, out newAction))
       {
           Debug.LogError("start time and action time must be numbers", this);
           return;
       }
       SetNewValues(newStart, newAction);
       UpdateText();
    }





}
