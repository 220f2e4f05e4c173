/*
 * Runs tour planning. The player clicks towns on an instantiated map, picks venues through the
 * search flyout into a reorderable list, watches costs update, and confirms to pay for and start
 * the tour. The tour field is filled from the list only on confirm; cost previews use a throwaway
 * Tour built from the list. Every enable and every successful start begins a fresh Tour and
 * empties the list. While enabled, the screen is registered as a tutorial source, and it refreshes
 * map labels on each calendar late tick.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TourPlanningScreen : MonoBehaviour, ITutorialInfo 
{    
    public VenueSearchFlyout venueSearchFlyout;
	public Tour tour;
    public RectTransform mapPanelParent;
    public GigResultPanel resultPanel;
    public PlayGigPanel gigPrompt;
    public RhythmGameView rhythmGame;
    public GameObject MapPrefab;
    public ReorderableList reorderableList;
    public GameObject TownButtonPrefab;
	public TourCostInfoPanel	CostPanel;
	public Button ConfirmTourButton;
    public bool showExtraCostInfo;
    
    MapPanel mapPanel;
    
    /// <summary>
    /// Key of the teachable moment shown when an empty list is confirmed.
    /// </summary>
    string zeroLengthTourKey = "TourPlanning_ZeroLength";
    
    public bool HasTutorialContent { get { return true; } }
    public string TutorialKey { get { return this.gameObject.name; } }
    public bool TutorialSeen { get; set; }
    
    /// <summary>
    /// Creates the map before OnEnable sets its town callback, and subscribes to the calendar once
    /// here.
    /// </summary>
    void Awake()
    {
        InstantiateMapPanel();
        SetUpComponent();
        ConfirmTourButton.onClick.AddListener(OnConfirmTourButton);
        reorderableList.onChange = ListChanges;
        Calendar.Instance.LateTick += UpdateMapLabels;
    }
	void ListChanges()
	{
		CostPanel.UpdateLabels(GetTempTourFromReorderableList());
	}
    void OnEnable()
    {
        mapPanel.townAction = TownButtonClicked;
        NewTour();
		CostPanel.UpdateLabels(GetTempTourFromReorderableList());
        TutorialManager.Push(this);
    }
    void OnDisable()
    {
        TutorialManager.Remove(this);
    }
    void InstantiateMapPanel()
    {
        GameObject mapObj = Instantiate(MapPrefab);
        mapPanel = mapObj.GetComponent<MapPanel>();
        mapPanel.SuppressTutorial = false;
        RectTransform mapRect = mapObj.GetComponent<RectTransform>();
        mapRect.SetParent(mapPanelParent, true);
        mapRect.offsetMax = Vector2.zero;
        mapRect.offsetMin = Vector2.zero;
        mapRect.localScale = Vector3.one;
        mapRect.SetAsFirstSibling();
        mapObj.SetActive(true);
    }

    void SetUpComponent()
    {
        resultPanel.tourPlanner = this;
    }

    /// <summary>
    /// Copies the list into the tour; an empty list shows a teachable moment instead of starting a
    /// tour.
    /// </summary>
    void OnConfirmTourButton()
    {
        UISound.Click();
        tour.venues = reorderableList.ToList();
        if (tour.venues.Count > 0)
        {
            TryStartTour();
            return;
        }
        
        new TeachableMoment(zeroLengthTourKey).Show();
    }

	public void OnExtraCostInfoButton()
	{
		UISound.Click();
		CostPanel.expanded = !CostPanel.expanded;
	}

    /// <summary>
    /// If payment fails, the tour and list are kept and the full tour cost is passed to the
    /// insufficient-funds message. On success, the started tour is replaced by a fresh one.
    /// </summary>
    public bool TryStartTour()
    {
        if (tour.TryPayForTour())
        {
            tour.StartTour();
            NewTour();
            return true;
        }

        Bank.ShowInsufficientFundsMessage(tour.TotalTourCosts);
        return false;
    }
    
    void NewTour()
    {
        tour = new Tour();
        reorderableList.Clear();
    }
    
    public void OnVenueSelected(Venue venue)
    {
        reorderableList.Add(venue);
    }

	
	/// <summary>
	/// Builds a separate Tour through AddVenue, so previews never alter the tour being planned.
	/// </summary>
	Tour GetTempTourFromReorderableList()
	{
		Tour tempTour = new Tour();
		List<Venue> venues = reorderableList.ToList();
		foreach(Venue v in venues)
		{
			tempTour.AddVenue(v);
		}
		return tempTour;
	}
    
    
    /// <summary>
    /// Discards any planned list and tries to start a tour of just this venue.
    /// </summary>
    public void TryPlayOneGigTourInVenue(Venue venue)
    {
        NewTour();
        tour.AddVenue(venue);
        TryStartTour();
    }

    public void TownButtonClicked(Town town, TownButton button)
    {
        // Tours are capped at eight venues; a click on another town then shows a notice instead of
        // the venue search.
        if (reorderableList.Count >= 8)
        {
			InformationPanel.Instance.Notice("You have reached the max length for tours!", null);
        }
        else
        {
            FindVenueButtonClicked(town);
        }
    }
    
    public void FindVenueButtonClicked(Town town)
    {
        venueSearchFlyout.ShowVenuesInTown(town, OnVenueSelected);
    }

    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (CanvasStack.Peek() == GetComponent<Canvas>())
            {
                ExitButtonPressed();
            }
        }
    }

    public void ResetMapPosition()
    {
        if (mapPanel.provinceZoom.provincePanel.activeSelf)
        {
            mapPanel.BackToMap();
        }
    }

    /// <summary>
    /// Escape and the exit button first leave a zoomed province, and close the screen only from the
    /// full map.
    /// </summary>
    public void ExitButtonPressed()
    {
        UISound.Click();
        if (mapPanel.provinceZoom.provincePanel.activeSelf)
        {
            mapPanel.BackToMap();
        }
        else
        {
            CanvasStack.Pop();
        }
    }

    /// <summary>
    /// Offers venues in the home town, and choosing one tries to start a one-gig tour at once.
    /// </summary>
    public void PlanLocalTour()
    {
        NewTour();
        venueSearchFlyout.ShowVenuesInTown(Player.Instance.HomeTown, TryPlayOneGigTourInVenue);
    }

    /// <summary>
    /// Refreshes town labels after each late tick and returns false every time.
    /// </summary>
    bool UpdateMapLabels(Calendar cal)
    {
        if (mapPanel != null)
        {
            mapPanel.UpdateTownButtonLabels();
        }
        return false;
    }
}
