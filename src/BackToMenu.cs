using UnityEngine;

/* Script that manages the back to menu button, it appears all throughout the app  and is quite convenint
 * to carry out this task after long periods of game play
 */ 
public class BackToMenu : MonoBehaviour {

    // Reference the panels inside that need to be deactivated upon pressing the button
    public AdvertisingFlyout AdPanel;
    public TourPlanningScreen TourPlanning;

    /* Pressed method is called from the button directly, it goes through the following process
     * 1. Check if that panel is active. If it is then call its reset method which we have defined
     * 2. Play the click sound
     * 3. Clear the canvas to remove all visible UI
     * 4. Show the appropraite menus now
     */
    public void Pressed()
    {
        // Each map is reset only while its panel is active. Both references must be assigned, or
        // accessing them throws.
        if (AdPanel.gameObject.activeSelf)
        {
            AdPanel.ResetMapPosition();
        }
        if (TourPlanning.gameObject.activeSelf)
        {
            TourPlanning.ResetMapPosition();
        }

        UISound.Click();
        CanvasStack.Clear();
        UIManager.Instance.startMenu.Show();
        UIManager.Instance.topBar.SetActive(false);
    }
}
