using UnityEngine;
using UnityEngine.UI;

public class TourInformationPanel : MonoBehaviour {

	public TourPlanningScreen tourPlanner;
	public void OnConfirmTourButton()
	{
		// The planned venues go into the tour first. An empty tour does nothing here and shows no
		// message.
		tourPlanner.tour.venues = tourPlanner.reorderableList.ToList();
		if(tourPlanner.tour.Length>0)
		{
			tourPlanner.TryStartTour();
			return;
		}
	}
}
