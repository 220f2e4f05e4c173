/*
 * Scrolls the credits from top to bottom while pan is set, and pops its canvas on the exit button
 * or on Escape when it is on top.
 */
using UnityEngine;

using UnityEngine.UI;

public class CreditsPanel : MonoBehaviour {

    public Button ExitButton;


    public bool pan;
    public bool forceTopHack = true;
    public Scrollbar scrollbar;

    void Awake () {
        ExitButton.onClick.AddListener (() => {
            UISound.Click ();
            CanvasStack.Pop();
        });
    }

    void OnEnable () {
        scrollbar.value = 1f;
    }

    void Update () {
        if (scrollbar.value > 0f && pan) {
            // Value 1 is the top; losing 1/30 per second, a full scroll takes about 30 seconds,
            // after which pan stays off.
            scrollbar.value -= Time.deltaTime / 30f;
        }
        if (scrollbar.value <= 0f) {
            TurnPanOff ();
        }

        if (Input.GetKeyDown (KeyCode.Escape)) {
            if (CanvasStack.Peek () == GetComponent<Canvas> ()) {
                UISound.Click ();
                CanvasStack.Pop();
            }
        }
    }

    private void TurnPanOff () {
        if (pan) {
            pan = false;
        }
    }
}
