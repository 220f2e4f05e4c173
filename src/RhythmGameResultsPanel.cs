/*
 * Shows the end-of-song results on its own canvas, pushed onto the shared CanvasStack. Show fills
 * the text fields and starts a coroutine that counts the rating up while filling and colouring the
 * star row. Escape or Exit pops the canvas and hands the same summary to OnCloseAction. The
 * context-menu entries drive Show and SetStarDisplay with made-up values from the editor.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class RhythmGameResultsPanel : MonoBehaviour
{
    /// <summary>
    /// Set by RhythmGameView.Show and called with the shown summary when the panel closes.
    /// </summary>
    public Action<RhythmGameSummary> OnCloseAction;

    public Text SongName;
    public Text Score;
    public Text LongestStreak;
    public Text Accuracy;
    public Text PerfectCount;
    public Text GoodCount;
    public Text BadCount;
    public Text MissCount;
    public Text Rating;
    /// <summary>
    /// filledStars and unfilledStars are indexed together, so unfilledStars needs at least as many
    /// entries as filledStars.
    /// </summary>
    public Image[] filledStars;
    public Image[] unfilledStars;

    RhythmGameSummary summary;

    Canvas m_canvas;
    public Canvas canvas
    {
        // Fetched lazily, so the getter works even before Awake has run.
        get { if (m_canvas == null) { m_canvas = GetComponent<Canvas>(); } return m_canvas; }
    }

    public void Show(RhythmGameSummary newSummary)
    {
        summary = newSummary;
        CanvasStack.Push(canvas);
        SongName.text = summary.SongPlayed.Artist + " - " + summary.SongPlayed.Title;
        Score.text = summary.Score.ToString("#,0");
        LongestStreak.text = summary.LongestStreak.ToString("#,0");
        // For example, an accuracy of 0.8734 is shown as "87.34%".
        Accuracy.text = summary.Accuracy.ToString("#0.00%");
        PerfectCount.text = summary.Perfects.ToString();
        GoodCount.text = summary.Goods.ToString();
        BadCount.text = summary.Bads.ToString();
        MissCount.text = summary.Misses.ToString();
        StartCoroutine(AnimateRatingDisplay());
    }

    void Update()
    {
        // Escape closes the panel only while its canvas is on top of the stack, so a canvas pushed
        // above it takes the key instead.
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>())
        {
            Exit();
        }
    }

    /// <summary>
    /// The canvas is popped before the callback runs. Any exception, from either the pop or the
    /// callback, is logged against this object instead of propagating.
    /// </summary>
    public void Exit()
    {
        try
        {
            UISound.Click();
            CanvasStack.Pop();

            if (OnCloseAction != null)
            {
                OnCloseAction.Invoke(summary);
            }
            else
            {
                Debug.Log("No Callback Set For RhythmGameSummary", this.gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e, this.gameObject);
        }
    }

    /// <summary>
    /// The coroutine loops every frame with no exit of its own and keeps going until Unity stops
    /// it. The t value passed to Lerp rises at 0.5 per second divided by the rating, so the shown
    /// value climbs at 0.5 per second. For example, a rating of 0.8 is reached after 1.6 s and then
    /// held, because Lerp clamps t. A rating of 0 or less is shown as 0, which also avoids dividing
    /// by zero.
    /// </summary>
    IEnumerator AnimateRatingDisplay()
    {
        float elapsedTime = 0;
        while (true)
        {
            float displayedRating = summary.PerformanceRating <= 0 ?
                0.0f :
                Mathf.Lerp(0.0f, summary.PerformanceRating, elapsedTime * 0.5f / summary.PerformanceRating);
            
            Rating.text = displayedRating.ToString("##0%");
            CycleStarColorOverTime();
            // The rating is scaled to star units. With five stars, 0.5 becomes 2.5.
            SetStarDisplay(displayedRating * filledStars.Length);
            yield return 0;
            elapsedTime += Time.deltaTime;
        }
    }

    void CycleStarColorOverTime()
    {
        for (int i = 0; i < filledStars.Length; ++i)
        {
            // Blue swings between 0 and 1. Each star lags the one before by 0.5 rad, so the pulse
            // travels along the row.
            filledStars[i].color = new Color(1, 1, (Mathf.Sin(-Time.time * 4 + i * 0.5f) + 1) / 2);
        }
    }

    /// <summary>
    /// Each star takes the part of the value above its index, clamped to the range 0 to 1, and its
    /// empty twin shows the rest. For example, 2.5 with five stars gives fills of 1, 1, 0.5, 0 and
    /// 0.
    /// </summary>
    void SetStarDisplay(float stars)
    {
        for (int i = 0; i < filledStars.Length; ++i)
        {
            float fill = Mathf.Clamp01(stars - i);
            filledStars[i].fillAmount = fill;
            unfilledStars[i].fillAmount = 1.0f - fill;
            filledStars[i].enabled = false;
            filledStars[i].enabled = true;
            unfilledStars[i].enabled = false;
            unfilledStars[i].enabled = true;
        }
    }

    [ContextMenu("Test 100%")]
    void Test100()
    {
        TestShow(1);
    }

    [ContextMenu("Test 50%")]
    void Test50()
    {
        TestShow(0.5f);
    }

    [ContextMenu("Test 0%")]
    void Test0()
    {
        TestShow(0.0f);
    }

    [ContextMenu("Push")]
    void TestPush()
    {
        CanvasStack.Push(canvas);
    }

    [ContextMenu("Test Stars 0")]
    void TestStarDisplay0()
    {
        SetStarDisplay(0);
    }

    [ContextMenu("Test Stars 2.5")]
    void TestStarDisplay2p5()
    {
        SetStarDisplay(2.5f);
    }

    [ContextMenu("Test Stars 5")]
    void TestStarDisplay5()
    {
        SetStarDisplay(5);
    }

    /// <summary>
    /// If the panel is already active, it exits first, so that its earlier push is popped before
    /// Show pushes again.
    /// </summary>
    void TestShow(float perf)
    {
        if (gameObject.activeInHierarchy)
        {
            Exit();
        }

        RhythmGameSummary summary = new RhythmGameSummary();
        summary.SongPlayed = ScriptableObject.CreateInstance<SongObject>();
        summary.PerformanceRating = perf;
        Show(summary);
    }
}
