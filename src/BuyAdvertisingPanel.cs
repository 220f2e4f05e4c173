using UnityEngine;
using UnityEngine.UI;
/*
 * This is the script for the popup Panel seen when we buy advertising from the Advertising Agency.
 * It in parts relies on some Flyout code and on some OLD UIWidgetKit code, both which will relatively
 * need refactoring.
 */
[RequireComponent(typeof(Canvas))]
public class BuyAdvertisingPanel : MonoBehaviour, ITutorialInfo
{

    public TownButton TownButtonToUpdate; // Reference to the button to update after we purchase (Desyncs the infomration if we don't do this)
    Canvas m_canvas; // Canvas for this current screen
    /// <summary>
    /// Looked up on first access and cached; RequireComponent guarantees the Canvas exists.
    /// </summary>
    public Canvas canvas
    {
        get
        {
            if (m_canvas == null)
            {
                m_canvas = GetComponent<Canvas>();
            }
            return m_canvas;
        }
    }
    public AdvertisingFlyout advertisingFlyout; // Reference to the Advertising flyout so we can refresh it
    public Button BroadcastButton; // Broadcast button
    public Button PrintButton; // Print button
    public Button FlyersButton; // Flyers button
    public Button RadioButton; // Radio Button
    public Button BigRadioButton; // Big radio button
    public Button ExitButton; // Bottom left exit button
    public Button ConfirmButton; // Bottom right confirm button
    public Text Changes; // Information about the advertising in this town (such as changes)
    public Text ConfirmText; // 'Buy/Renew' text
    public Text AdTypeText; // Name of the ad campaign
    public Text CostText; // Cost of the ad campaign
    public Town TownToEdit; // What town we are editing or viewing
    public GameObject HeartsDisplayPanel; // Parent UI containing the heart feature 
    public ImageMeter HypeFrom; // Hype meter showing the town's current hype
    public ImageMeter HypeTo; // Hype meter showing the town's hype with the campaign bonus

    Promotion.AdType AdvertisingSelected; // tracks the ad campaign the user has selected in the window
    public bool TutorialSeen { get; set; }

    public bool ReadMessage { get; set; }

    public bool HasTutorialContent
    {
        get { return true; }
    }

    public string TutorialKey
    {
        get { return gameObject.name; }
    }

    AdCampaign adCampaignToShow; // The current ad campaign we are working with


    // Setup the buttons and event handlers
    void Awake()
    {
        RegisterButtons();
    }

    // UI Update
    void OnEnable()
    {
        UpdatePanelInfo();
    }

    /// <summary>
    /// Stores the town and the button this panel describes and pushes
    /// the advertising panel onto the CanvasStack to display.
    /// </summary>
    /// <param name="town"></param>
    /// <param name="button"></param>
    public void Show(Town town, TownButton button)
    {
        // Set before pushing, since OnEnable calls UpdatePanelInfo, which reads TownToEdit.
        TownToEdit = town;
        TownButtonToUpdate = button;

        CanvasStack.Push(canvas, false);
    }

    // Register the button handlers
    void RegisterButtons()
    {
        BroadcastButton.onClick.AddListener(
 BroadcastButtonHandler
        );

        PrintButton.onClick.AddListener(
 PrintButtonHandler
        );

        FlyersButton.onClick.AddListener(
 FlyersButtonHandler
        );

        RadioButton.onClick.AddListener(
 RadioButtonHandler
        );

        BigRadioButton.onClick.AddListener(
 BigRadioButtonHandler
        );

        ExitButton.onClick.AddListener(
 ExitButtonHandler
        );

        ConfirmButton.onClick.AddListener(
 ConfirmButtonHandler
        );
    }

    /// <summary>
    /// Changes the ad campaign type to be bought/renewed
    /// </summary>
    public void BroadcastButtonHandler()
    {
        UISound.Click();
        AdvertisingSelected = Promotion.AdType.broadcast;
        UpdatePanelInfo();
    }

    /// <summary>
    /// Changes the ad campaign type to be bought/renewed
    /// </summary>
    public void PrintButtonHandler()
    {
        UISound.Click();
        AdvertisingSelected = Promotion.AdType.print;
        UpdatePanelInfo();
    }

    /// <summary>
    /// Changes the ad campaign type to be bought/renewed
    /// </summary>
    public void BigRadioButtonHandler()
    {
        UISound.Click();
        AdvertisingSelected = Promotion.AdType.bigRadio;
        UpdatePanelInfo();
    }

    /// <summary>
    /// Changes the ad campaign type to be bought/renewed
    /// </summary>
    public void RadioButtonHandler()
    {
        UISound.Click();
        AdvertisingSelected = Promotion.AdType.radio;
        UpdatePanelInfo();
    }

    /// <summary>
    /// Changes the ad campaign type to be bought/renewed
    /// </summary>
    public void FlyersButtonHandler()
    {
        UISound.Click();
        AdvertisingSelected = Promotion.AdType.flyers;
        UpdatePanelInfo();
    }

    /// <summary>
    /// Handles the information for displaying the info properly for renewals
    /// </summary>
    /// <param name="newAdCampaign">Ad campaign which is being renewed</param>
    /// <param name="oldAdCampaign">Ad campaign which is being replaced</param>
    void HandleRenewInfo(AdCampaign newAdCampaign, AdCampaign oldAdCampaign)
    {
        HeartsDisplayPanel.SetActive(false);
        Changes.text = string.Format("There are currently {0} weeks left in this subscription.\nYou may renew this campaign back to {1} weeks.", oldAdCampaign.Duration,  newAdCampaign.Duration);
        
        // Charges only for the weeks being restored, e.g. cost 800 over 8 weeks with 3 left: 800 /
        // 8 * (8 - 3) = 500.
        float totalCost = ((newAdCampaign.CostForTown(TownToEdit) / newAdCampaign.Duration) * (newAdCampaign.Duration - oldAdCampaign.Duration));
        CostText.text = string.Format("Cost: {0}", totalCost);
        ConfirmText.text = "Renew";
    }
    /// <summary>
    /// Displays the information for a campaign that is not a renewal
    /// </summary>
    /// <param name="newAdCampaign">The campain that is just being created now</param>
    void HandleNewCampaignInfo(AdCampaign newAdCampaign)
    {
        HeartsDisplayPanel.SetActive(true);

        // The two meters show the town's hype now and with this campaign's hype bonus added.
        TownToEdit.SetupHypeMeter(HypeFrom);
        TownToEdit.SetupHypeMeterWithBonusPromotion(HypeTo, newAdCampaign.HypeBonus);

        Changes.text = string.Format("This campaign lasts 8 weeks");
        ConfirmText.text = "Purchase";
        // "#,0" groups thousands and drops decimals, e.g. 12500 shows "$12,500".
        CostText.text = string.Format("Cost: ${0:#,0}", newAdCampaign.CostForTown(TownToEdit));
    }

    /// <summary>
    /// Updated the panel information based on the type of add campaign we are purchasing or if we
    /// are updating.
    /// </summary>
    public void UpdatePanelInfo()
    {
        // Looked up on every update; when no campaign is found, only Changes is rewritten and the
        // other texts keep their previous values.
        if (ScriptableSingleton<Promotion>.Instance.TryGetCampaign(AdvertisingSelected, out adCampaignToShow))
        {
            // Uppercased type name with a colon, e.g. print shows "PRINT:".
            AdTypeText.text = string.Format("{0}:", adCampaignToShow.adType).ToUpper();
            AdCampaign oldAdCampaign;

            // If we are updating and not buying or creating an advertisement
            if (TownToEdit.RunningAdCampaign(adCampaignToShow, out oldAdCampaign))
            {
                HandleRenewInfo(adCampaignToShow, oldAdCampaign);
            }
            else
            {
                HandleNewCampaignInfo(adCampaignToShow);
            }
        }
        else
        {
            Changes.text = "Missing Ad Campaign";
        }
    }

    /// <summary>
    /// Tries to buy the selected advertising in this town; on success refreshes the panels and exits.
    /// </summary>
    public void ConfirmButtonHandler()
    {
        UISound.Click();

        // Guards a confirm before any campaign has been looked up.
        if (adCampaignToShow != null)
        {
            if (TryBuyAdvertisingInTown(adCampaignToShow, TownToEdit))
            {
                // Reached only on a successful purchase. The panel, the flyout list and the town
                // button all refresh before the pop, so none of them shows stale campaign data.
                UpdatePanelInfo();
                advertisingFlyout.Refresh();
                TownButtonToUpdate.UpdateLabelContents();
                Exit();
            }
        }
    }

    /// <summary>
    /// Called when we hit exit, plays sound and goes back.
    /// </summary>
    public void ExitButtonHandler()
    {
        UISound.Click();
        Exit();
    }

    /// <summary>
    /// Pops this panel off the stack.
    /// </summary>
    void Exit()
    {
        CanvasStack.Pop();
    }

    /// <summary>
    /// Tries to buy advertising in the town if the player has the proper amount of funds.
    /// </summary>
    /// <param name="ad"></param>
    /// <param name="town"></param>
    /// <returns></returns>
    bool TryBuyAdvertisingInTown(AdCampaign ad, Town town)
    {
        AdCampaign oldAdCampaign;
        float cost;
        if (town.RunningAdCampaign(ad, out oldAdCampaign))
        {
            // Weeks to restore. A campaign still at full length gives 0 weeks and a cost of 0.
            int weeksToRestore = ad.Duration - oldAdCampaign.Duration;
            float campaignCostPerWeek = ad.CostForTown(town) / ad.Duration;
            
            cost = weeksToRestore * campaignCostPerWeek;
        }
        else
        {
            cost = ad.CostForTown(town);
        }
        
        // Drops fractions, e.g. 1000 / 6 * 4 = 666.67 is charged as 666.
        cost = Mathf.Floor(cost);

        // The negative amount debits the bank; the town gets the campaign only if the debit
        // succeeds.
        if (Player.Instance.bank.TryAdjustBalance(-cost, BalanceChange.ChangeCause.Advertising))
        {
            town.SetAdvertising(ad);
            return true;
        }
        else
        {
            // On failure the town is left unchanged and the panel stays open.
            Bank.ShowInsufficientFundsMessage(cost);
            return false;
        }
    }
}
