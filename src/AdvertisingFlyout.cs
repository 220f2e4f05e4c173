using UnityEngine;
using UnityEngine.UI;

/*
 * This class manages the AdvertisingFlyout seen from the advertising agency
 * so a player can buy advertising in local towns
 * 
 * NOTE:
 * The way this is currently set up is a little bit of a mess. It needs to be cleaned up still and could use the 
 * refactoring with relevant changes to UIWKit. This Class's prefab also contains its own instance of 
 * UIWidgetKit and the buttons also relOn allot of copy pasted view transition code. The class is still quite 
 * functioning though.
 */
public class AdvertisingFlyout : Flyout
{
    MapPanel mapPanel; // The Map panel we are embedding in this screen
    public GameObject MapPrefab; // The Map prefab being embedded in this panel
    public Transform mapPanelParent; // The parent container we are putting the map into

    public RectTransform CampaignsPanel; // Panel containing all current campaigns happening in different towns
    public ScrollRect CampaignsScrollRect; // The ScrollRect that the campaign list is embedded in
    public GameObject CurrentAdsLabelPrefab; // Prefab for current ad campaign.
    public GameObject CurrentAdsHeaderPrefab; // Prefab for header placed above each provinces ads
    public Button backButton; // Back button
    public BuyAdvertisingPanel purchasePanel; // Advertising Panel

    /// <summary>
    /// Handle pressing a town button
    /// </summary>
    /// <param name="town"></param>
    /// <param name="button"></param>
    public void TownButtonClicked(Town town, TownButton button)
    {
        purchasePanel.Show(town, button);
    }

    // Cache the map panel
    // Setup back button
	void Awake () 
    {
        // Awake runs before OnEnable, so mapPanel exists when OnEnable assigns its town action.
        InstantiateMapPanel();
	    
        backButton.onClick.AddListener(BackButtonPressed);
    }

	// Check for back button presses
	void Update ()
    {
        // If code is escape, and this is the active canvas, do popping.
        if (Input.GetKeyDown(KeyCode.Escape) && (CanvasStack.Peek() == GetComponent<Canvas>()))
        {
            BackButtonPressed();
        }
	}
    /// <summary>
    /// Call to refresh the lists and map panel situation
    /// </summary>
    /// Why do we use delegates, its the only monobehivior we need to notify of change, so we 
    /// just set it up here.
    void OnEnable()
    {
        // Reassigned on each enable so town clicks on the embedded map open this flyout's purchase
        // panel.
        mapPanel.townAction = TownButtonClicked;
        SetupCurrentCampaignsPanel();
    }

    // Destroy the campaign labels when we close the panel.
    void OnDisable()
    {
        DestroyCampaignLabels();
    }

    void DestroyCampaignLabels()
    {
        // Destroy is deferred to the end of the frame, so removing children inside this loop does
        // not disturb the iteration.
        foreach (Transform x in CampaignsPanel)
        {
            Destroy(x.gameObject);
        }
    }

    public void Refresh()
    {
        DestroyCampaignLabels();
        SetupCurrentCampaignsPanel();
    }

    // Create the instance of the prefab
    void InstantiateMapPanel()
    {
        GameObject map = Instantiate(MapPrefab);
        mapPanel = map.GetComponent<MapPanel>();
        // Set before SetActive(true) below so the embedded map is already suppressed when it
        // activates.
        mapPanel.SuppressTutorial = true;
        RectTransform mapTransform = map.GetComponent<RectTransform>();

        // false keeps the prefab's local anchors and size relative to the new parent.
        mapTransform.SetParent(mapPanelParent, false);
        // The first sibling is drawn first, so the parent's other children render over the map.
        mapTransform.SetAsFirstSibling();
        map.SetActive(true);

    }

    /// <summary>
    /// Goes through each town and checks for ad campaigns, creates campaign labels for each campaign.
    /// </summary>
    void SetupCurrentCampaignsPanel()
    {        
        // Provinces are listed in enum order; a province with no campaigns gets neither a header
        // nor labels.
        foreach (Map.ProvinceNames provinceName in System.Enum.GetValues(typeof(Map.ProvinceNames)))
        {
            bool hasCampaign = false;
            foreach (Town t in Player.Instance.map.GetProvince(provinceName))
            {
                foreach (AdCampaign ad in t.AdCampaigns)
                {
                    // The header is made lazily, so it appears once, just before the province's
                    // first label.
                    if (!hasCampaign)
                    {
                        hasCampaign = true;
                        CreateProvinceHeader(provinceName);
                    }
                    CreateAdvertLabel(provinceName, t, ad);
                }
            }
        }
        // 1 scrolls the rebuilt list back to the top.
        CampaignsScrollRect.verticalNormalizedPosition = 1;

    }

    /// <summary>
    /// Creates a header specifying which ads are for which province
    /// </summary>
    /// <param name="province"></param>
    void CreateProvinceHeader(Map.ProvinceNames province)
    {
        GameObject ProvinceHeader = Instantiate(CurrentAdsHeaderPrefab);
        ProvinceHeader.transform.SetParent(CampaignsPanel, false);
        CurrentAdCampaignHeader header = ProvinceHeader.GetComponent<CurrentAdCampaignHeader>();
        header.Init(province);
    }
    
    /// <summary>
    /// Creates a label for display on the panel, each one is prefilled with the ad campaign information
    /// such as what kind of advertising campaign it is and where it is.
    /// </summary>
    /// <param name="province"></param>
    /// <param name="town"></param>
    /// <param name="ad"></param>
    void CreateAdvertLabel(Map.ProvinceNames province, Town town, AdCampaign ad)
    {
        GameObject label = Instantiate(CurrentAdsLabelPrefab);
        
        // A name like "province : town : adType" makes each label easy to find in the hierarchy.
        label.name = string.Format("{0} : {1} : {2}", province, town.Name, ad.adType);
        label.transform.SetParent(CampaignsPanel, false);
        CurrentAdCampaignPrefab labelScript = label.GetComponent<CurrentAdCampaignPrefab>();
        
        labelScript.Init(town,ad);

    }
    /// <summary>
    /// Brings the map back to the main zoom level.
    /// </summary>
    public void ResetMapPosition()
    {
        if (mapPanel.provinceZoom.provincePanel.activeSelf)
        {
            mapPanel.BackToMap();
        }
    }

    // Go back to the main map, or pop this canvas off the CanvasStack
    public void BackButtonPressed()
    {
        UISound.Click();

        // While a province is zoomed in, back returns to the full map; only from the full map does
        // it pop this canvas.
        if (mapPanel.provinceZoom.provincePanel.activeSelf)
        {
            mapPanel.BackToMap();
        }
        else
        {
            CanvasStack.Pop();
        }

    }
}
