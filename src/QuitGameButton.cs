using UnityEngine;
using UnityEngine.UI;

public class QuitGameButton : MonoBehaviour
{
    /// <summary>
    /// Disable this if it somehow gets turned on.
    /// </summary>
    private void OnEnable()
    {
        this.gameObject.SetActive(false);
    }

    public void ExitPressed()
    {
        UISound.Click();
        // Application.Quit is passed uncalled, so quitting waits on the panel's response.
        ConfirmationPanel.Instance.Notice("Are you sure you want to quit?", Application.Quit, null);
	}
}
