/*
 * Shows the mini-game's score and combo multiplier, refreshing them on the manager's tap success
 * and fail events. A success makes both labels jump to 1.25 times their size, and Update shrinks
 * them back. While the combo is above 1, the streak labels cycle through colours.
 */
using UnityEngine.UI;
using UnityEngine;

public class ScorePanel : MonoBehaviour
{
    public Text ScoreText;
    public Text StreakText;
    public Text StreakTitle;

    public MiniGameTimedEventManager Manager;


    float LabelBounce
    {
        get { return labelBounce; }
        // The value is clamped to the range 0 to 1 and maps linearly to a scale from 1 to 1.25.
        // For example, 0.4 gives a scale of 1.1.
        set
        {
            labelBounce = Mathf.Clamp01(value);
            float scale = Mathf.Lerp(1.0f, 1.25f, labelBounce);
            ScoreText.transform.localScale = new Vector3(scale, scale, scale);
            StreakText.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    float labelBounce;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the handlers from piling up across
    /// enable cycles.
    /// </summary>
    void OnEnable()
    {
        RegisterEvents();
        UpdateLabels();
        LabelBounce = 0.0f;
    }

    void OnDisable()
    {
        Manager.SuccessEvent -= SuccessEventHandler;
        Manager.FailEvent -= FailEventHandler;
    }

    void RegisterEvents()
    {
        Manager.SuccessEvent += SuccessEventHandler;
        Manager.FailEvent += FailEventHandler;
    }

    void SuccessEventHandler(MiniGameTapEvent e)
    {
        LabelBounce = 1.0f;
        UpdateLabels();
    }

    void FailEventHandler(MiniGameTapEvent e)
    {
        UpdateLabels();
    }

    public void UpdateLabels()
    {
        ScoreText.text = Manager.Score.ToString("#,0");
        // For example, a multiplier of 2.5 shows as "2.5x" and 2 shows as "2x".
        StreakText.text = Manager.ComboMultiplier.ToString("0.#") + "x";
    }

    void Update()
    {
        // Falling at 3 per second, a full bounce settles back to normal size in about a third of a
        // second.
        LabelBounce -= Time.deltaTime * 3;

        if (Manager.ComboMultiplier > 1)
        {
            StreakText.color = StreakTitle.color = Rainbow(Time.time, 0.6f, 0.4f);
        }
        else
        {
            StreakText.color = StreakTitle.color = Color.white;
        }
    }

    /// <summary>
    /// The three channels are sine waves a third of a cycle apart, each staying within center ±
    /// range/2. With 0.6 and 0.4 that range is 0.4 to 0.8. Passing Time.time as the phase gives one
    /// colour cycle per second.
    /// </summary>
    Color Rainbow(float phase, float center, float range)
    {
        float halfRange = range * 0.5f;
        float r = Mathf.Sin(phase * 2f * Mathf.PI) * halfRange + center;
        float g = Mathf.Sin((phase + 0.33f) * 2f * Mathf.PI) * halfRange + center;
        float b = Mathf.Sin((phase + 0.66f) * 2f * Mathf.PI) * halfRange + center;
        return new Color(r, g, b);
    }
}
