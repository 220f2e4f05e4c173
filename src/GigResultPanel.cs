/*
 * Shows the money side of a finished gig, or of a whole tour, across a revenue page and an
 * expenses page, and sends the player onward when it closes. Show(GigResult) activates the panel
 * and pushes its canvas onto CanvasStack. It then derives ticket, merch, travel and profit figures
 * from the result, the venue and the active tour. Show(TourSummary) fills the same labels from
 * totals the summary already holds. Next and Prev flip between the two pages. ExitButton runs from
 * its button or from Escape while this canvas is on top; it pops the canvas, may show the social
 * feed and new achievements, resets to the revenue page and then fires OnExit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class GigResultPanel : FlyoutPanel
{
    /// <summary>
    /// Called once the panel closes; when new achievements appear, it is handed to the achievement
    /// panel instead of being called here.
    /// </summary>
    public System.Action OnExit;

    public Text ShirtsSoldLabel;
    public Text ShirtRevenueLabel;
    public Text CDSSoldLabel;
    public Text CDRevenueLabel;
    public Text PostersSoldLabel;
    public Text PosterRevenueLabel;

    public Text VenueMerchCutLabel;
    public Text ManagerMerchCutLabel;
    public Text TotalMerchSalesLabel;

    public Text TicketPriceLabel;
    public Text TicketsSoldLabel;
    public Text TicketGrossLabel;
    public Text TicketGrossHead;

    public Text VenueTicketCutLabel;
    public Text ManagerTicketCutLabel;

    public Text PerformanceRatingLabel;
    public Text CommunityNameLabel;
    public Text TotalMoneyMade;
    public Text TotalFans;

    public Text MerchCostLabel;
    public Text TravelCostLabel;
    public Text TotalRevenueLabel;
    public Text TotalCostLabel;
    public Text TotalProfitLabel;
    public Text VenueCostLabel;
    public Text TownNameLabel;
    /// <summary>
    /// These expense-page copies of the venue cut labels get their text copied from the
    /// revenue-page labels at the end of Show(GigResult).
    /// </summary>
    public Text VenueMerchCutExpensesLabel;
    public Text VenueTicketCutExpensesLabel;

    public Button PrevButton;
    public Button NextButton;
    public GameObject RevenuePanel;
    public GameObject ExpensesPanel;
    public FakeSocialMediaFeed SocialMediaFeed;

    [HideInInspector]
    private Canvas m_canvas;
    /// <summary>
    /// Looks up the Canvas on first use and caches it; RequireComponent ensures one is attached.
    /// </summary>
    public Canvas canvas
    {
        get
        {
            if(m_canvas == null)
            {
                m_canvas = GetComponent<Canvas>();
            }

            return m_canvas;
        }
    }

    void Start()
    {
        PrevButton.onClick.AddListener(PrevButtonTapped);
        NextButton.onClick.AddListener(NextButtonTapped);
    }

    public TourPlanningScreen tourPlanner;
    public Text partyText;
    /// <summary>
    /// Only reports a missing tourPlanner or partyText to the console; it sets nothing.
    /// </summary>
    void OnEnable()
    {
        if(tourPlanner == null)
        {
            Debug.LogError("tourPlanner is null", this);
            return;
        }

        if(partyText == null)
        {
            Debug.LogError("partyText is null", this);
            return;
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the panel only while its canvas is topmost on CanvasStack, so it does
            // nothing here while another canvas sits above.
            if (CanvasStack.Peek() == GetComponent<Canvas>())
            {
                ExitButton();
            }
        }
    }

    public void Show(GigResult result)
    {
        gameObject.SetActive(true);

        // Each gig result opens on the revenue page, where Prev has nothing to go back to.
        PrevButton.gameObject.SetActive(false);

        CanvasStack.Push(canvas, false);
        CommunityNameLabel.text = result.venue.town.Name;
        TownNameLabel.text = result.venue.town.Name;
        PerformanceRatingLabel.text = string.Format("{0:P}", result.performance);

        // Gross gate is attendance times ticket price, and the venue's share is attendance times
        // its per-head gate. For 120 fans at $10 with a $2 gate, that gives $1,200 and $240. The
        // manager's ticket share comes straight from the result.
        float gateIncome = result.attendance*result.venue.TicketPrice;
        float ticketIncome = result.ticketSales;
        float venueGate = result.attendance*result.venue.venueGate;

        TicketPriceLabel.text = string.Format("Tickets Sold:");
        TicketGrossHead.text = string.Format("{0} @ ${1:#,0.00}", result.attendance, result.venue.TicketPrice);
        TicketsSoldLabel.text = string.Format("{0} / {1}", result.attendance, result.venueCapacity);
        TicketGrossLabel.text = string.Format("${0:#,0.00}", gateIncome);
        VenueTicketCutLabel.text = string.Format("${0:#,0.00}", venueGate);
        ManagerTicketCutLabel.text = string.Format("${0:#,0.00}", ticketIncome);



        var venueMerchCut = 0.0f;   
        var merchStockCost = 0.0f;
        var totalMerchSales = 0.0f;
        var travelCost = 0.0f;
        
        // For each item, stock cost uses unitCost, customer revenue uses PlayerSetCost, and the
        // venue's share uses the per-unit rake from the venue's merch cut. Ids other than shirt,
        // cd and poster still count in the totals but fill no row.
        foreach (var kvp in result.merchSales)
        {
            var count = kvp.Value;
            
            var price = kvp.Key.PlayerSetCost;
            var rake = kvp.Key.CalcRake(result.venue.merchCut);
            merchStockCost += count * kvp.Key.unitCost;

            switch (kvp.Key.id)
            {
            case "shirt":
                ShirtsSoldLabel.text = string.Format("{0} @ ${1:#,0.00}", count, price);
                ShirtRevenueLabel.text = string.Format("${0:#,0.00}", count * price);
                break;
            case "cd":
                CDSSoldLabel.text = string.Format("{0} @ ${1:#,0.00}", count, price);
                CDRevenueLabel.text = string.Format("${0:#,0.00}", count * price);
                break;
            case "poster":
                PostersSoldLabel.text = string.Format("{0} @ ${1:#,0.00}", count, price);
                PosterRevenueLabel.text = string.Format("${0:#,0.00}", count * price);
                break;
            }

            totalMerchSales += count * price;
            venueMerchCut += count * rake;
        }

        // Travel is charged only outside the home town. It runs from the tour's last venue, or
        // from the player's home town when there is no last venue.
        if (result.venue.town.IsHomeTown == false)
        {
            Town srcTown;
            
            Venue lastVenue = TourProfileData.ActiveTour.LastVenueOrNull;
            
            if (lastVenue == null)
            {
                // the start of tour town
                srcTown = Player.Instance.HomeTown;
            }
            else
            {
                srcTown = lastVenue.town;
            }
            Town dstTown = result.venue.town;
            Debug.Log("Calculated travel costs from " + srcTown.Name + " to " + dstTown.Name);
            
            travelCost = TourProfileData.ActiveTour.TravelCostBetweenTowns(srcTown, dstTown);
        }

        // The manager keeps what the venue's merch cut leaves of gross sales.
        var merchManagerIncome = totalMerchSales - venueMerchCut;

        VenueMerchCutLabel.text = string.Format("${0:#,0.00}", venueMerchCut);
        ManagerMerchCutLabel.text = string.Format("${0:#,0.00}", merchManagerIncome);
        TotalMerchSalesLabel.text = string.Format("${0:#,0.00}", totalMerchSales);

        TotalFans.text = string.Format("{0}", result.newFans);
        // What the bank received: both shares after the venue's cuts, and a flat payout.
        TotalMoneyMade.text = string.Format("${0:#,0.00}", merchManagerIncome + ticketIncome + result.payout);

        // Cost labels round to whole dollars, while revenue labels keep cents.
        MerchCostLabel.text = string.Format("${0:#,0}", merchStockCost);
        TravelCostLabel.text = string.Format("${0:#,0}", travelCost);
        VenueCostLabel.text = string.Format("${0:#,0}", result.venue.cost);
        // Both venue cuts count as costs here. Example: venue $200 + stock $100 + merch cut $60 +
        // travel $50 + gate cut $240 gives $650. Against gross of $1,200 gate + $300 merch + $0
        // payout = $1,500, profit is $850.
        float totalManagerCosts = result.venue.cost + merchStockCost + venueMerchCut + travelCost + venueGate;
        TotalCostLabel.text = string.Format("${0:#,0}", totalManagerCosts);
        // Since the cuts are counted as costs, the revenue here is the gross before them.
        float grossRevenue = gateIncome + totalMerchSales + result.payout;
        TotalRevenueLabel.text = string.Format("${0:#,0.00}", grossRevenue);

        TotalProfitLabel.text = string.Format("${0:#,0}", grossRevenue - totalManagerCosts);

        // Must follow the assignments above so the expenses page repeats the same formatted
        // strings.
        VenueMerchCutExpensesLabel.text = VenueMerchCutLabel.text;
        VenueTicketCutExpensesLabel.text = VenueTicketCutLabel.text;

        // Starts on the expenses-hidden state; RevenuePanel stays as ExitButton's reset left it.
        ExpensesPanel.SetActive(false);
    }
        
    /// <summary>
    /// Fills only revenue-page labels from totals the summary already holds. It neither activates
    /// the panel nor touches the cost labels, so their earlier text stays.
    /// </summary>
    public void Show(TourSummary summary)
    {
        CanvasStack.Push(canvas, false);
        
        CommunityNameLabel.text = string.Format("Tour Summary");
        VenueTicketCutLabel.text = string.Format("${0}", summary.TicketVenueCut);

        TicketPriceLabel.text = "Tickets Sold:";
        TicketsSoldLabel.text = string.Format("{0} / {1}", summary.TicketsSold, summary.PossibleTicketsSold);
        TicketGrossLabel.text = string.Format("${0:#,0.00}", summary.MoneyFromTickets);
        ManagerTicketCutLabel.text = string.Format("${0}", summary.TicketIncome);

        var merchSales = 0.0f;
        // Here merch gross is summed from counts and player prices, while the venue and manager
        // shares come ready-made from the summary.
        foreach (var kvp in summary.MerchSales)
        {
            var count = kvp.Value;

            float price = kvp.Key.PlayerSetCost;
            switch (kvp.Key.id)
            {
            case "shirt":
                ShirtsSoldLabel.text = string.Format("{0} @ {1}", count, price);
                ShirtRevenueLabel.text = string.Format("${0:f2}", count * price);
                break;
            case "cd":
                CDSSoldLabel.text = string.Format("{0} @ {1}", count, price);
                CDRevenueLabel.text = string.Format("${0:f2}", count * price);
                break;
            case "poster":
                PostersSoldLabel.text = string.Format("{0} @ {1}", count, price);
                PosterRevenueLabel.text = string.Format("${0:f2}", count * price);
                break;
            }
            merchSales += count * price;
        }

        VenueMerchCutLabel.text = string.Format("${0}", summary.MoneyFromMerchVenueCut);
        ManagerMerchCutLabel.text = string.Format("${0}", summary.MerchIncome);
        TotalMerchSalesLabel.text = string.Format("${0}", merchSales);
        PerformanceRatingLabel.text = string.Format("{0:P}", summary.Performance);
        TotalMoneyMade.text = string.Format("{0:#,0.00}", summary.TotalEarned);
        TotalFans.text = string.Format("{0}", summary.TotalFans);
    }

    /// <summary>
    /// Switches to the expenses page and swaps the arrows, so exactly one of Prev and Next is
    /// visible.
    /// </summary>
    void NextButtonTapped()
    {
        ExpensesPanel.SetActive(true);
        RevenuePanel.SetActive(false);
        PrevButton.gameObject.SetActive(true);
        NextButton.gameObject.SetActive(false);
    }

    void PrevButtonTapped()
    {
        ExpensesPanel.SetActive(false);
        RevenuePanel.SetActive(true);
        PrevButton.gameObject.SetActive(false);
        NextButton.gameObject.SetActive(true);
    }

    public void ExitButton()
    {
        UISound.Click();

        CanvasStack.Pop();

        // Tracks whether the achievement panel has been given the OnExit call.
        bool newAchievement = false;

        // The feed and the achievement check run only while a tour is active.
        if(TourProfileData.ActiveTour != null)
        {
            SocialMediaFeed.ShowSocialMediaForTour(TourProfileData.ActiveTour);

            var achievements = Player.Instance.achievementHandler.CheckNewAchievements();

            newAchievement = achievements.Count > 0;
            
            if(newAchievement)
            {
                AchievementPanel.Instance.DisplayAchievements(achievements, OnExit);
            }
        }

        // Resets to the revenue page so the next Show opens there.
        PrevButtonTapped();
        
        gameObject.SetActive(false);

        // Fires OnExit only when the achievement panel was not given it.
        if(!newAchievement && OnExit != null)
        {
            OnExit();
        }
    }
}
