/*
 * Shows one town's name, population and fan count, and passes its Find Venues button press to the
 * planner along with that town; Clear hides the flyout.
 */
using UnityEngine;
using UnityEngine.UI;

public class TownInfoFlyout : MonoBehaviour
{
	Town TownToDisplay;
	public TourPlanningScreen tourPlanner;

	public string TownName;
	public Text CityName;
	public Text Population;
	public Text Fans;
	public Button findVenue;


	void Start()
	{
		findVenue.onClick.AddListener(FindVenuesButtonPressed);
	}
	void UpdateLabels()
	{
		string name = TownToDisplay.Name;
		CityName.text = name;
		// TownName keeps the displayed name as a plain string.
		TownName = name;
		Population.text = TownToDisplay.Population.ToString();
		Fans.text = TownToDisplay.Fans.ToString();
	}
	
	public void ShowTownInfo(Town town)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		TownToDisplay = town;
		UpdateLabels ();
	}

	void FindVenuesButtonPressed()
	{
		tourPlanner.FindVenueButtonClicked (TownToDisplay);
	}


    public void Clear()
    {
        Debug.Log("Clear");
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }
}
