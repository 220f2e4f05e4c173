/*
 * Prompts the player before a tour's next gig. Show stores the tour, pushes this canvas and labels
 * the next venue, its town and its place in the tour. The Play button, or Escape while this canvas
 * is on top, pops the canvas and starts the rhythm game for that gig.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayGigPanel : MonoBehaviour
{
    public Text nextGigVenueType;
    public Text nextGigLocation;
    public Text nextGigNumber;
    public Button PlayButton;

    Tour tour;
    
    public void Awake()
    {
        SetupButtons();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanvasStack.Peek() == GetComponent<Canvas>())
            {
                OnPlayButton();
            }
        }
    }

    public void SetupButtons()
    {
        PlayButton.onClick.AddListener(OnPlayButton);
    }    

    public void Show(Tour tour)
    {
        this.tour = tour;
        CanvasStack.Push(GetComponent<Canvas>(), false);
        UpdateText();
    }



    private void UpdateText()
    {
        nextGigVenueType.text = tour.NextVenue.Name;
        nextGigLocation.text = tour.NextVenue.town.Name + ", " + tour.NextVenue.town.Province;
        // Position is the list index plus one, so the third of five venues reads "Show 3 of 5".
        nextGigNumber.text = string.Format("Show {0} of {1}", tour.venues.IndexOf(tour.NextVenue) + 1, tour.Length);
    }

    public void OnPlayButton()
    {
        UISound.Click();
        // Kept in a local so the tour survives if popping the canvas disables this panel and
        // OnDisable clears the field.
        Tour localTour = tour;
        CanvasStack.Pop();
        localTour.PlayRhythmGameForNextGig();
    }

    void OnDisable()
    {
        tour = null;
    }
}
