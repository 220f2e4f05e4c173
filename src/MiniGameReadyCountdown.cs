/*
 * Drives the pre-song countdown label from the manager's clock. Before CountdownStartTime it shows
 * the ready text, then one countdown entry per beat, and it hides the label after the last entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameReadyCountdown : MonoBehaviour
{
    public MiniGameTimedEventManager manager;

    public Text countdownLabel;

    public string precountdown = "GET READY!";

    public string[] countdown = new string[] { "3", "2", "1", "GO!" };

    void Update()
    {
        if (manager.GameActiveTime <= manager.CountdownStartTime)
        {
            countdownLabel.text = precountdown;
            return;
        }
        float countdownDuration = manager.SongToPlay.SecondsPerBeat * (float) countdown.Length;
        var elapsedTime = manager.GameActiveTime - manager.CountdownStartTime;
        // This works out to elapsed time divided by seconds per beat, e.g. at 0.5 s per beat, 1.2
        // s elapsed gives index 2 and shows "1".
        int numElapsedCountdowns = (int) (elapsedTime / countdownDuration * (float)countdown.Length);

        if (numElapsedCountdowns >= countdown.Length)
        {
            countdownLabel.enabled = false;
        }
        else
        {
            countdownLabel.enabled = true;
            countdownLabel.text = countdown[numElapsedCountdowns];
        }
    }
}
