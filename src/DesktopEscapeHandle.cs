/*
 * Asks the player to confirm quitting the application, unless the confirmation panel is already
 * showing.
 */
using UnityEngine;

public class DesktopEscapeHandle : MonoBehaviour {
    public RhythmGameView rhythmGame;

    void HandleEscapePress () {
        if (!ConfirmationPanel.Instance.gameObject.activeSelf) {
            ConfirmationPanel.Instance.Notice ("Are you sure you want to quit?", () => Application.Quit (), null);
        }
    }
}
