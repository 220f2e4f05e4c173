/*
 * Flyout panel holding a play-song button and a venue negotiation panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class VenueFlyout : FlyoutPanel
{
    public Button playSongButton;
    public VenueNegotiation playSongPanel;
    
    void Awake()
    {
    }

    void OnEnable()
    {
    }
}
