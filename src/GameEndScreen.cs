using UnityEngine;
using UnityEngine.UI;
using System;

public class GameEndScreen : MonoBehaviour {
    private string victoryTitle = "SUCCESS";
    private string lossTitle = "FAILURE";

    public Text title;
    public Text summary;

    public GameObject ContinueButton;
    public GameObject ExitButton;

    public GameObject BlockPanel;

    System.Action OnCompleteAction;

    // Where Exit stands beside Continue, restored when a later game is won.
    Vector2 exitButtonPosition;

    void Awake() {
        exitButtonPosition = ExitButton.GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// A loss hides Continue and moves Exit to the horizontal middle of its parent; a victory shows
    /// both where they stood. Any active tour is ended first, and the description is a format
    /// string whose {0} is the band name.
    /// </summary>
    public void Show(GameEndCondition condition, System.Action onCompleteAction) {
        OnCompleteAction = onCompleteAction;
        CanvasStack.Push(GetComponent<Canvas>());

        if (!condition.IsVictory) {
            float lossScreenWidth = ExitButton.transform.parent.GetComponent<RectTransform>().rect.width;
            Vector2 buttonPos = ExitButton.GetComponent<RectTransform>().anchoredPosition;
            ExitButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(lossScreenWidth / 2f, buttonPos.y);
            ContinueButton.SetActive(false);
        } else {
            ExitButton.GetComponent<RectTransform>().anchoredPosition = exitButtonPosition;
            ContinueButton.SetActive(true);
        }

        if (TourProfileData.ActiveTour != null)
            TourProfileData.ActiveTour.ForceEndTour();

        title.text = condition.IsVictory ? victoryTitle : lossTitle;
        summary.text = string.Format(condition.Description, Player.Instance.GetBandNameWithDefaultName("your artists"));
    }
    
    /// <summary>
    /// Clears the profile and returns to the start screen without saving.
    /// </summary>
    public void OnExitButton() {
        ProfileManager.Clear();
        UIManager.Instance.topBar.SetActive(false);
        StartCanvas.ResetCanvasStack();
    }

    /// <summary>
    /// Records that play goes on past the end and saves this before closing, then runs the
    /// callback.
    /// </summary>
    public void OnContinueButton() {
        Player.Instance.calendar.GameEndContinue = true;
        ProfileManager.Save();
        CanvasStack.Pop();

        if(OnCompleteAction != null) {
            OnCompleteAction();
        }
    }
    
    /// <summary>
    /// Escape quits the application straight away while this screen is on top.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            if (CanvasStack.Peek () == GetComponent<Canvas> ()) {
                Application.Quit ();
            }
        }
    }
}
