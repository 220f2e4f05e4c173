using UnityEngine;
using UnityEngine.UI;

public class TourInformationPanel : MonoBehaviour {

	public TourPlanningScreen tourPlanner;
	public void OnConfirmTourButton()
	{
		// An empty tour does nothing here and shows no message.
		if(tourPlanner.tour.Length>0)
		{
			tourPlanner.TryStartTour();
			return;
		}
	}
}
