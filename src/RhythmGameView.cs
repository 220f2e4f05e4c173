/*
 * Hosts a rhythm game run. Show stops the background music, hides the top bar, gives the song to
 * the game manager and pushes this canvas. It also wires two callbacks: the manager's completion
 * callback and the results panel's close callback. Pausing opens a confirmation notice whose first
 * action ends the game and whose second resumes it. When the game ends, this view pops itself and
 * opens the results panel.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class RhythmGameView : MonoBehaviour
{
    public MiniGameTimedEventManager rhythmGame;
	public RhythmGameResultsPanel resultsPanel;
    public Text songLabel;
    public AudioSource backgroundMusic;

    public Button pauseButton;

    Canvas m_canvas;
    private string PauseContentKey = "RhythmGamePauseText";

    public Canvas canvas
    {
        get { if (m_canvas == null) { m_canvas = GetComponent<Canvas>(); } return m_canvas; }
    }

    void Awake()
    {
    }

    void Start()
    {
        pauseButton.onClick.AddListener(togglePausedGame);
    }

    void Update()
    {
        HandleBackButton();
    }

    /// <summary>
    /// The pause button stays disabled until one of the two dialog actions runs. The first action
    /// finalises the game and fires completion. The second toggles the pause off again.
    /// </summary>
    void togglePausedGame()
    {
        pauseButton.GetComponent<Button>().interactable = false;
        rhythmGame.TogglePauseSong();
        UISound.Click();
        ConfirmationPanel.Instance.Notice(Localization.Get(PauseContentKey),
            () =>
                {
                    pauseButton.GetComponent<Button>().interactable = true;
                    rhythmGame.FinalizeRhythmGame(); 
                    if (rhythmGame.OnCompletedGame != null) 
                    {
                        rhythmGame.OnCompletedGame();
                    }
                    UISound.Click();
                },
            () =>
                {
                    pauseButton.GetComponent<Button>().interactable = true;
                    rhythmGame.TogglePauseSong();
                    UISound.Click();
                }
        );
    }

    public void HandleBackButton()
    {
        // Escape only pauses a running game whose canvas is on top of the stack. While it is
        // paused, Escape no longer opens a second dialog here.
        if (Input.GetKeyDown(KeyCode.Escape) && !rhythmGame.Paused && CanvasStack.Peek() == GetComponent<Canvas>())
        {
            togglePausedGame();
        }
    }

    public void Show(SongObject song, Action<RhythmGameSummary> postRhythmGameAction = null)
    {
        backgroundMusic.Stop();
        rhythmGame.SongToPlay = song;
        UIManager.Instance.topBar.SetActive(false);
		// The caller's callback goes to the results panel, so it fires when the results are closed
		// rather than when the song ends.
		resultsPanel.OnCloseAction = postRhythmGameAction;
        songLabel.text = rhythmGame.SongToPlay.Artist + " - " + rhythmGame.SongToPlay.Title;
        Debug.Log("RhythmGameViewShow");
        rhythmGame.OnCompletedGame = RhythmGameCompleted;
        CanvasStack.Push(canvas);
    }

    void Exit()
    {
        UIManager.Instance.topBar.SetActive(true);
        CanvasStack.Pop();
        backgroundMusic.Play();
    }

    /// <summary>
    /// This view's canvas is popped before the results panel pushes its own, so the results end up
    /// on top.
    /// </summary>
    void RhythmGameCompleted()
    {
        Exit();
        resultsPanel.Show(rhythmGame.rhythmGameSummary);
    }
}
