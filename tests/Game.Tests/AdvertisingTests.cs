/*
 * Drives the advertising agency screens as a player would. The nested Agency class assembles the
 * agency flyout, the advertising flyout with its map and campaign-list prefabs and the purchase
 * panel, wires them to each other and tears it all down again. Each agency test starts the scene,
 * builds an Agency, clicks through TestScene and checks the top of the canvas stack, the labels
 * and costs shown, the player's cash and the towns' campaigns. Other tests set campaigns on towns
 * directly to check hype, attendance, weekly wear and the campaign achievements. Tests that build
 * an Agency destroy it in finally, so a failed assertion still removes its objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdvertisingTests
{
    /// <summary>The agency's flyout and the advertising flyout with its map prefab, purchase panel and list prefabs.</summary>
    class Agency
    {
        public LocationFlyout flyout;
        public AdvertisingFlyout ads;
        public BuyAdvertisingPanel buy;

        /// <summary>
        /// Builds the map used as the flyout's map prefab: a town button prefab with its own hype
        /// meter, a province zoom whose panel starts hidden with its tutorial component on that
        /// panel, and a single Alberta province button, which is the province the tests click.
        /// </summary>
        public Agency()
        {
            MapPanel map = TestScene.Make<MapPanel>("Map", TestScene.Holder.transform);
            map.townButtonPrefab = TestScene.Prefab<TownButton>();
            map.townButtonPrefab.hypeMeter = Meter(map.townButtonPrefab.transform);
            map.provinceZoom = TestScene.Make<ProvinceZoom>("Zoom", map.transform).On();
            map.provinceZoom.provincePanel.SetActive(false);
            map.provinceZoom.tutorial = map.provinceZoom.provincePanel.AddComponent<ProvinceZoomTutorial>();
            GameObject alberta = new GameObject("Alberta");
            alberta.transform.SetParent(map.transform, false);
            alberta.AddComponent<Image>();
            alberta.AddComponent<Button>();
            ProvinceIdentifier province = alberta.AddComponent<ProvinceIdentifier>();
            province.name = global::Map.ProvinceNames.Alberta;
            map.provinces = new[] { province };

            // HypeFrom and HypeTo get meters of their own, and the cost test reads both meters'
            // images.
            ads = TestScene.Make<AdvertisingFlyout>();
            ads.MapPrefab = map.gameObject;
            ads.CurrentAdsHeaderPrefab = TestScene.Prefab<CurrentAdCampaignHeader>().gameObject;
            ads.CurrentAdsLabelPrefab = TestScene.Prefab<CurrentAdCampaignPrefab>().gameObject;
            buy = TestScene.Make<BuyAdvertisingPanel>();
            buy.HypeFrom = Meter(buy.transform);
            buy.HypeTo = Meter(buy.transform);
            buy.advertisingFlyout = ads;
            ads.purchasePanel = buy;

            // The flyout's first panel is the agency's main panel, whose Action1Button the tests
            // use to reach the advertising flyout.
            flyout = TestScene.Make<LocationFlyout>("Advertising Agency");
            AdvertisingAgencyMainPanel main = TestScene.Make<AdvertisingAgencyMainPanel>("AdvertisingAgencyMainPanel", flyout.transform);
            main.flyoutBase = flyout;
            main.advertisingFlyout = ads;
            flyout.FirstPanel = main;
        }

        /// <summary>
        /// Gives a meter three layers of five images each, used as slot, variable and base images.
        /// The five-element fill arrays in the tests read these layers.
        /// </summary>
        static ImageMeter Meter(Transform parent)
        {
            ImageMeter meter = TestScene.Make<ImageMeter>("meter", parent);
            Image[][] layers = Enumerable.Range(0, 3).Select(l => Enumerable.Range(0, 5).Select(i =>
            {
                GameObject go = new GameObject("image");
                go.transform.SetParent(meter.transform, false);
                return go.AddComponent<Image>();
            }).ToArray()).ToArray();
            meter.slotImages = layers[0];
            meter.variableImages = layers[1];
            meter.baseImages = layers[2];
            return meter.On();
        }

        /// <summary>
        /// Looks for the map panel as the first child under ads.mapPanelParent, not at MapPrefab,
        /// and First throws if nothing has been placed there yet.
        /// </summary>
        public MapPanel Map
        {
            get { return ads.mapPanelParent.Cast<Transform>().First().GetComponent<MapPanel>(); }
        }

        /// <summary>Opens the agency as the main screen does and takes its action to the advertising map.</summary>
        public void Open()
        {
            CanvasStack.Push(flyout.GetComponent<Canvas>(), true);
            TestScene.Click(flyout.Action1Button);
        }

        /// <summary>
        /// Finds a town's button by its name label among the map's town buttons, and First throws
        /// if no button has that text.
        /// </summary>
        public TownButton Button(string town)
        {
            return Map.townButtonParent.Cast<Transform>().Select(t => t.GetComponent<TownButton>()).First(b => b.nameLabel.text == town);
        }

        /// <summary>
        /// Clicks the town's button, which opens the purchase panel, and then, if one is given, an
        /// ad type button on that panel.
        /// </summary>
        public void Select(string town, Button type = null)
        {
            TestScene.Click(Button(town).button);
            if (type != null)
            {
                TestScene.Click(type);
            }
        }

        /// <summary>
        /// Reads the campaign list in child order. A province header becomes a one-element row with
        /// the province name, and a campaign becomes a row of town, ad type and remaining-duration
        /// text.
        /// </summary>
        public string[][] Campaigns()
        {
            return ads.CampaignsPanel.Cast<Transform>().Select(t => t.GetComponent<CurrentAdCampaignHeader>() != null
                ? new[] { t.GetComponent<CurrentAdCampaignHeader>().ProvinceNameText.text }
                : new[] { t.GetComponent<CurrentAdCampaignPrefab>().TownNameTextField.text, t.GetComponent<CurrentAdCampaignPrefab>().AdTypeTextField.text,
                    t.GetComponent<CurrentAdCampaignPrefab>().RemaningDurationTextField.text }).ToArray();
        }

        /// <summary>
        /// Object.Destroy only queues each object in EngineLoop.pendingDestroy, so an engine step
        /// follows the calls. The prefab objects are included because this class created them too.
        /// </summary>
        public void Destroy()
        {
            Object.Destroy(flyout.gameObject);
            Object.Destroy(ads.gameObject);
            Object.Destroy(buy.gameObject);
            Object.Destroy(ads.MapPrefab.GetComponent<MapPanel>().townButtonPrefab.gameObject);
            Object.Destroy(ads.MapPrefab);
            Object.Destroy(ads.CurrentAdsHeaderPrefab);
            Object.Destroy(ads.CurrentAdsLabelPrefab);
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// First throws if no town on the player's map has that name.
    /// </summary>
    static Town Town(string name)
    {
        return Player.Instance.map.GameMap.First(t => t.Name == name);
    }

    /// <summary>
    /// Takes the campaign Promotion holds for that type and overrides its Duration with the given
    /// number of weeks.
    /// </summary>
    static AdCampaign Campaign(Promotion.AdType type, int weeks)
    {
        AdCampaign ad;
        ScriptableSingleton<Promotion>.Instance.TryGetCampaign(type, out ad);
        ad.Duration = weeks;
        return ad;
    }

    /// <summary>
    /// Rounds each fill to three decimals so that float results compare exactly as arrays.
    /// </summary>
    static float[] Fills(Image[] images)
    {
        return images.Select(i => (float)System.Math.Round(i.fillAmount, 3)).ToArray();
    }

    [Fact]
    public void BuyingAFlyerCampaignFromTheAgency()
    {
        TestScene.Start();
        Agency agency = new Agency();
        try
        {
            CanvasStack.Push(agency.flyout.GetComponent<Canvas>(), true);
            Assert.Equal(Localization.Get(AdvertisingAgencyMainPanel.introDialogue), agency.flyout.DialogueText.text);
            TestScene.Click(agency.flyout.Action1Button);
            Assert.Equal(agency.ads.GetComponent<Canvas>(), TestScene.Top);

            // Selecting a town without a type opens the purchase panel on flyers.
            agency.Select("Vancouver");
            Assert.Equal(agency.buy.canvas, TestScene.Top);
            Assert.Equal("FLYERS:", agency.buy.AdTypeText.text);
            Assert.Equal("Cost: $150", agency.buy.CostText.text);
            Assert.Equal("Purchase", agency.buy.ConfirmText.text);

            // Cash goes from 1000 to 850 for the $150 flyers campaign, which runs 8 weeks, is
            // listed under its province header and fills the first heart of Vancouver's hype meter
            // to 0.4.
            TestScene.Click(agency.buy.ConfirmButton);
            Assert.Equal(850, Player.Instance.bank.Cash);
            AdCampaign ad = Town("Vancouver").AdCampaigns.Single();
            Assert.Equal(Promotion.AdType.flyers, ad.adType);
            Assert.Equal(8, ad.Duration);
            Assert.Equal(agency.ads.GetComponent<Canvas>(), TestScene.Top);
            Assert.Equal(new[] { new[] { "British Columbia" }, new[] { "Vancouver", "flyers", "Duration: 8" } }, agency.Campaigns());
            Assert.Equal(0.4f, agency.Button("Vancouver").hypeMeter.variableImages[0].fillAmount, 3);
        }
        finally
        {
            agency.Destroy();
        }
    }

    [Fact]
    public void BackLeavesTheProvinceZoomFirstAndTheAgencyGreetsReturningVisitors()
    {
        TestScene.Start();
        Agency agency = new Agency();
        try
        {
            agency.Open();
            Canvas agencyCanvas = agency.flyout.GetComponent<Canvas>();
            ITutorialInfo offered = TutorialManager.Peek();
            // Clicking Alberta opens the province zoom with its two towns. Its tutorial stays
            // disabled and the queued tutorial is unchanged, so nothing is offered over the
            // advertising map.
            TestScene.Click(agency.Map.provinces[0].GetComponent<Button>());
            Assert.True(agency.Map.provinceZoom.provincePanel.activeSelf);
            Assert.Equal(new[] { "Calgary", "Edmonton" }, agency.Map.provinceZoom.TownButtons.Select(b => b.nameLabel.text));
            Assert.False(agency.Map.provinceZoom.tutorial.enabled);
            Assert.Same(offered, TutorialManager.Peek());

            // Back first closes the zoom and leaves the flyout on top, and only then does Escape
            // pop the flyout back to the agency.
            TestScene.Click(agency.ads.backButton);
            Assert.False(agency.Map.provinceZoom.provincePanel.activeSelf);
            Assert.Equal(agency.ads.GetComponent<Canvas>(), TestScene.Top);
            TestScene.Press(KeyCode.Escape);
            Assert.Equal(agencyCanvas, TestScene.Top);

            // Leaving the agency and pushing it again switches its dialogue from introDialogue to
            // returnDialogue.
            TestScene.Click(agency.flyout.BackButton);
            Assert.NotEqual(agencyCanvas, TestScene.Top);
            CanvasStack.Push(agencyCanvas, true);
            Assert.Equal(Localization.Get(AdvertisingAgencyMainPanel.returnDialogue), agency.flyout.DialogueText.text);
        }
        finally
        {
            agency.Destroy();
        }
    }

    [Fact]
    public void RunningCampaignsAreListedByProvinceAndTheTypeButtonsShowCostByTownSizeAndProvinceWithTheHype()
    {
        TestScene.Start();
        Agency agency = new Agency();
        try
        {
            // Four campaigns in three provinces are added in a mixed order. The list groups them
            // under province headers in the order British Columbia, Alberta, Nunavut, and
            // Calgary's two rows keep the order in which they were set.
            Town("Iqaluit").SetAdvertising(Campaign(Promotion.AdType.flyers, 3));
            Town("Calgary").SetAdvertising(Campaign(Promotion.AdType.radio, 5));
            Town("Vancouver").SetAdvertising(Campaign(Promotion.AdType.print, 8));
            Town("Calgary").SetAdvertising(Campaign(Promotion.AdType.print, 2));
            agency.Open();
            Assert.Equal(new[] { new[] { "British Columbia" }, new[] { "Vancouver", "print", "Duration: 8" }, new[] { "Alberta" },
                new[] { "Calgary", "radio", "Duration: 5" }, new[] { "Calgary", "print", "Duration: 2" }, new[] { "Nunavut" },
                new[] { "Iqaluit", "flyers", "Duration: 3" } }, agency.Campaigns());
            BuyAdvertisingPanel buy = agency.buy;
            // Radio for Vancouver costs $2,000, big radio $6,000 and broadcast $20,000. The hype
            // meters show one full heart now and two with the campaign, and the base images stay
            // empty.
            agency.Select("Vancouver", buy.RadioButton);
            Assert.Equal("RADIO:", buy.AdTypeText.text);
            Assert.Equal("Cost: $2,000", buy.CostText.text);
            Assert.True(buy.HeartsDisplayPanel.activeSelf);
            Assert.Equal(new[] { 1f, 0, 0, 0, 0 }, Fills(buy.HypeFrom.variableImages));
            Assert.Equal(new[] { 1f, 1, 0, 0, 0 }, Fills(buy.HypeTo.variableImages));
            Assert.Equal(new[] { 0f, 0, 0, 0, 0 }, Fills(buy.HypeTo.baseImages));
            TestScene.Click(buy.BigRadioButton);
            Assert.Equal("BIGRADIO:", buy.AdTypeText.text);
            Assert.Equal("Cost: $6,000", buy.CostText.text);
            TestScene.Click(buy.BroadcastButton);
            Assert.Equal("BROADCAST:", buy.AdTypeText.text);
            Assert.Equal("Cost: $20,000", buy.CostText.text);
            // Vancouver already runs print, so the confirm button reads Renew and the hearts panel
            // is hidden.
            TestScene.Click(buy.PrintButton);
            Assert.Equal("PRINT:", buy.AdTypeText.text);
            Assert.Equal("Renew", buy.ConfirmText.text);
            Assert.False(buy.HeartsDisplayPanel.activeSelf);
            TestScene.Click(buy.ExitButton);
            Assert.Equal(agency.ads.GetComponent<Canvas>(), TestScene.Top);

            // Size bands (up to 25k, up to 250k, above) times the province's scale.
            agency.Select("Brandon", buy.PrintButton);
            Assert.Equal("Cost: $300", buy.CostText.text);
            // Each town is left through ExitButton, which returns to the flyout, before the next
            // town is selected.
            TestScene.Click(buy.ExitButton);
            agency.Select("Whitehorse", buy.PrintButton);
            Assert.Equal("Cost: $225", buy.CostText.text);
            TestScene.Click(buy.ExitButton);
            agency.Select("Yellowknife", buy.RadioButton);
            Assert.Equal("Cost: $600", buy.CostText.text);
            TestScene.Click(buy.FlyersButton);
            Assert.Equal("FLYERS:", buy.AdTypeText.text);
            Assert.Equal("Cost: $45", buy.CostText.text);
        }
        finally
        {
            agency.Destroy();
        }
    }

    [Fact]
    public void ARunningCampaignRenewsForTheWeeksRestoredAndWithoutMoneyNothingChanges()
    {
        TestScene.Start();
        Agency agency = new Agency();
        try
        {
            // Print in Vancouver costs $500 (cash goes from 1000 to 500) and runs 8 weeks. After
            // two calls to AdvanceTime it has 6 weeks left.
            agency.Open();
            agency.Select("Vancouver", agency.buy.PrintButton);
            TestScene.Click(agency.buy.ConfirmButton);
            Assert.Equal(500, Player.Instance.bank.Cash);
            TestScene.Click(agency.ads.backButton);
            Calendar.AdvanceTime(() => { });
            Calendar.AdvanceTime(() => { });

            TestScene.Click(agency.flyout.Action1Button);
            Assert.Equal(new[] { "Vancouver", "print", "Duration: 6" }, agency.Campaigns()[1]);
            // Renewing restores the two used weeks for 125, taking cash from 500 to 375 and the
            // duration back to 8.
            agency.Select("Vancouver", agency.buy.PrintButton);
            Assert.Equal("There are currently 6 weeks left in this subscription.\nYou may renew this campaign back to 8 weeks.", agency.buy.Changes.text);
            Assert.Equal("Cost: 125", agency.buy.CostText.text);
            TestScene.Click(agency.buy.ConfirmButton);
            Assert.Equal(375, Player.Instance.bank.Cash);
            Assert.Equal(8, Town("Vancouver").AdCampaigns.Single().Duration);
            Assert.Equal(new[] { "Vancouver", "print", "Duration: 8" }, agency.Campaigns()[1]);

            // Without the money: the loan tutorial the first time, the notice after it.
            agency.Select("Vancouver", agency.buy.BroadcastButton);
            TestScene.Click(agency.buy.ConfirmButton);
            Assert.Equal(TestScene.UI.tutorialContextPanel.GetComponent<Canvas>(), TestScene.Top);
            Assert.Equal("SHORT ON CASH", TestScene.UI.tutorialContextPanel.Title.text);
            TestScene.Press(KeyCode.Escape);
            Assert.Equal(agency.buy.canvas, TestScene.Top);
            TestScene.Click(agency.buy.ConfirmButton);
            Assert.Equal(TestScene.UI.infoPanel.GetComponent<Canvas>(), TestScene.Top);
            Assert.Equal("You need $20,000.00 for that. The bank may lend it to you.", TestScene.UI.infoPanel.messageLabel.text);
            TestScene.Click(TestScene.UI.infoPanel.okButton);
            Assert.Equal(agency.buy.canvas, TestScene.Top);
            Assert.Equal(375, Player.Instance.bank.Cash);
            Assert.Single(Town("Vancouver").AdCampaigns);
        }
        finally
        {
            agency.Destroy();
        }
    }

    [Fact]
    public void CampaignsAddHypeToAttendanceAndWearOffWeekByWeek()
    {
        TestScene.Start();
        Town calgary = Town("Calgary");
        // Print for two weeks and radio for one add up to hype 400, and MaxAttendance equals it.
        // After one week a single campaign with one week to go is left, giving 100. After the
        // second week none is left and attendance drops to 0, while AdCampaignHasExisted still
        // records the radio campaign.
        calgary.SetAdvertising(Campaign(Promotion.AdType.print, 2));
        calgary.SetAdvertising(Campaign(Promotion.AdType.radio, 1));
        Assert.Equal(400, calgary.GetHype());
        Assert.Equal(400, calgary.MaxAttendance);

        Calendar.AdvanceTime(() => { });
        Assert.Equal(1, Calendar.Instance.Week);
        Assert.Equal(100, calgary.MaxAttendance);
        Assert.Equal(1, calgary.AdCampaigns.Single().Duration);
        Calendar.AdvanceTime(() => { });
        Assert.Empty(calgary.AdCampaigns);
        Assert.Equal(0, calgary.MaxAttendance);
        Assert.True(calgary.AdCampaignHasExisted[Promotion.AdType.radio]);
    }

    [Fact]
    public void RegionalAndNationalCampaignAchievementsNeedEveryTown()
    {
        TestScene.Start();
        AchievementHandler handler = Player.Instance.achievementHandler;
        // Only advertising achievements are kept, so unlocks of other kinds in the same check are
        // dropped from the comparison.
        System.Func<string[]> unlocked = () => handler.CheckNewAchievements()
            .Where(a => a.imageType == Achievement.ImageType.Advertising).Select(a => a.SaveKey).ToArray();
        Assert.Empty(unlocked());

        // Radio in Calgary alone is not enough, and with Edmonton as well regionalradio unlocks.
        Town("Calgary").SetAdvertising(Campaign(Promotion.AdType.radio, 1));
        Assert.Empty(unlocked());
        Town("Edmonton").SetAdvertising(Campaign(Promotion.AdType.radio, 1));
        Calendar.AdvanceTime(() => { }); // the campaigns end; having had them still counts
        Assert.Equal(new[] { "regionalradio" }, unlocked());

        // Radio in every town gives natradio, and print everywhere but Vancouver still gives
        // regionalprint for another province. A second check then returns nothing new.
        foreach (Town town in Player.Instance.map.GameMap)
        {
            town.SetAdvertising(Campaign(Promotion.AdType.radio, 8));
            if (town.Name != "Vancouver")
            {
                town.SetAdvertising(Campaign(Promotion.AdType.print, 8));
            }
        }
        Assert.Equal(new[] { "natradio", "regionalprint" }, unlocked());
        Assert.Empty(unlocked());
    }
}
