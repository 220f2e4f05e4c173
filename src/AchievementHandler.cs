/*
 * Defines the game's fixed set of achievements and tracks which ones the player has unlocked.
 * CreateAchievements builds each Achievement with a save key, a title, an int parameter and, for
 * most, a CheckUnlocked delegate that reads live game state. CheckNewAchievements later runs each
 * still-locked delegate with its parameter and records any that pass. Three achievements have no
 * delegate and unlock only through CheckLoanAchievement, UnlockPracticeSong and
 * CheckFiveStarSingle. Unlock flags live in UnlockedValues, keyed by save key; this dictionary is
 * what the class hands over as its save data and rebuilds from loaded data or defaults.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Registers itself with ProfileManager in the constructor and supplies, restores and resets its
/// flags through the IProfileData members at the end of the class.
/// </summary>
public class AchievementHandler : IProfileData {
    
	/// <summary>
	/// Kept in the order the Add calls run; AchievementsPanel builds one row per entry in this same
	/// order, so reordering the Add calls reorders the display.
	/// </summary>
	public List<Achievement> Achievements;
	/// <summary>
	/// Unlock flag per save key. After AssignDefaultValues it holds every key; after ReadSaveData
	/// it holds only the keys that were in the loaded data.
	/// </summary>
	public Dictionary<string, bool> UnlockedValues;
	public ScrollRect scrollRect;
    /// <summary>
    /// Fields keep references that the methods below need outside the list; loanPayback,
    /// practiceSong and fiveStarSingle have a null delegate and unlock only through their own
    /// methods.
    /// </summary>
    private Achievement loanPaybackAchievement;
    private Achievement superStarGearAchievement;
    private Achievement practiceSongAchievement;
    private Achievement fiveStarSingleAchievement;

	public AchievementHandler()
	{
        // Order matters: AssignDefaultValues iterates Achievements, so the list must be built
        // first, and registration with ProfileManager comes last, after both the list and
        // UnlockedValues exist.
        CreateAchievements();
        AssignDefaultValues();
        ProfileManager.AddProfileData(this);
	}

    public string SaveDataKey
    {
        // Fixed string returned as the key for this handler's section of the profile data.
        get { return "Achievements"; }
    }

	private void CreateAchievements()
	{
		// Each CheckUnlocked delegate receives its achievement's int parameter, so one lambda
		// serves a whole family of tiers and only the threshold changes per achievement.
		Achievements = new List<Achievement>(); 
		//CITIES:
		CheckUnlocked checkCitiesUnlocked = (int townCount) => { return Player.Instance.map.TownsVisited >= townCount; };
		// The parameter is a count of visited towns: cp5 unlocks once TownsVisited reaches 5.
		Achievement cities1 = new Achievement("cp1", "Played a new city – Beginner City Slicker",            1, checkCitiesUnlocked, Achievement.ImageType.Cities);
		Achievement cities5 = new Achievement("cp5", "Played 5 cities – Intermediate City Slicker",          5, checkCitiesUnlocked, Achievement.ImageType.Cities);
        Achievement cities10 = new Achievement("cp10", "Played 10 cities – Advanced City Slicker",       10, checkCitiesUnlocked, Achievement.ImageType.Cities);
		Achievement cities25 = new Achievement("cp25", "Played 25 cities – Pro City Slicker",            25, checkCitiesUnlocked, Achievement.ImageType.Cities);
		Achievements.Add(cities1);		
		Achievements.Add(cities5);		
        Achievements.Add(cities10);
		Achievements.Add(cities25);

		//MONEY:
		CheckUnlocked checkMoneyUnlocked = (int cashGained) => { return Player.Instance.bank.Cash >= cashGained + Bank.StartingCash; };
        // Thresholds are gains over Bank.StartingCash, not absolute cash: m500 needs Cash of at
        // least StartingCash + 500. Once unlocked it stays unlocked even if cash later falls,
        // because CheckNewAchievements does not re-run unlocked entries.
        Achievement money500 = new Achievement("m500","Make your first $500 – Cash In The Bank",500, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money1000 = new Achievement("m1000", "Make $1000 – That’s Grand",1000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money5000 = new Achievement("m5000", "Make $5000 – Bring Home The Bacon",5000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money10000 = new Achievement("m10000", "Make $10,000 – Serious Cheddar",10000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money25000 = new Achievement("m25000", "Make $25,000 – Major Moolah",25000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money50000 = new Achievement("m50000", "Make $50,000 – Capitalist",50000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money100000 = new Achievement("m100000", "Make $100,000 – Tycoon",100000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money250000 = new Achievement("m250000", "Make $250,000 – Mini Mogul",250000, checkMoneyUnlocked, Achievement.ImageType.Money);
        Achievement money500000 = new Achievement("m500000", "Make $500,000 – Mogul",500000, checkMoneyUnlocked, Achievement.ImageType.Money);
        
        Achievements.Add(money500);
        Achievements.Add(money1000);
        Achievements.Add(money5000);
        Achievements.Add(money10000);
        Achievements.Add(money25000);
        Achievements.Add(money50000);
        Achievements.Add(money100000);
        Achievements.Add(money250000);
        Achievements.Add(money500000);
		//FANS:
		CheckUnlocked checkFansUnlocked = (int fansGained) => { return Player.Instance.map.GetFans() >= fansGained; };
        // Compared against the map's current fan total from GetFans, so f1000 unlocks once that
        // total is 1000 or more.
        Achievement fans100 = new Achievement("f100", "Gain 100 fans – Fandemonium I", 100, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans500 = new Achievement("f500","Gain 500 fans – Fandemonium II", 500, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans1000 = new Achievement("f1000", "Gain 1000 fans – Fandemonium III", 1000, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans5000 = new Achievement("f5000", "Gain 5000 fans – Fandemonium IV", 5000, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans10000 = new Achievement("f10000", "Gain 10000 fans – Fandemonium V", 10000, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans25000 = new Achievement("f25000", "Gain 25000 fans – Fandemonium VI", 25000, checkFansUnlocked, Achievement.ImageType.Fans);
        Achievement fans50000 = new Achievement("f50000", "Gain 50000 fans – Fandemonium VII", 50000, checkFansUnlocked, Achievement.ImageType.Fans);

        Achievements.Add(fans100);
        Achievements.Add(fans500);
        Achievements.Add(fans1000);
        Achievements.Add(fans5000);
        Achievements.Add(fans10000);
        Achievements.Add(fans25000);
        Achievements.Add(fans50000);
		//MERCHANDISE SALES:
		CheckUnlocked checkShirtsSoldUnlocked = (int numShirts) => { return Player.Instance.merch.getMerchTypeForId("shirt").totalSales >= numShirts; };
		CheckUnlocked checkCDSoldUnlocked = (int numCDs) => { return Player.Instance.merch.getMerchTypeForId("cd").totalSales >= numCDs; };
		CheckUnlocked checkPostersSoldUnlocked = (int numPosters) => { return Player.Instance.merch.getMerchTypeForId("poster").totalSales >= numPosters; };
        // Each merch lambda looks up its type by id and compares cumulative totalSales, so the
        // same thresholds 10, 25, 50 and 100 apply to shirts, CDs and posters alike.
        Achievement shirt10 = new Achievement("ss10", "Sell 10 shirts – Beginner Thread Setter", 10, checkShirtsSoldUnlocked, Achievement.ImageType.Swag);
        Achievement shirt25 = new Achievement("ss25", "Sell 25 shirts – Intermediate Thread Setter", 25, checkShirtsSoldUnlocked, Achievement.ImageType.Swag);
        Achievement shirt50 = new Achievement("ss50", "Sell 50 shirts – Advanced Thread Setter", 50, checkShirtsSoldUnlocked, Achievement.ImageType.Swag);
        Achievement shirt100 = new Achievement("ss100", "Sell 100 shirts – Pro Thread Setter", 100, checkShirtsSoldUnlocked, Achievement.ImageType.Swag);
        Achievement cd10 = new Achievement("sc10", "Sell 10 CD’s – MM Silver", 10, checkCDSoldUnlocked, Achievement.ImageType.Swag);
		Achievement cd25 = new Achievement("sc25", "Sell 25 CD’s – MM Gold", 25, checkCDSoldUnlocked, Achievement.ImageType.Swag);
		Achievement cd50 = new Achievement("sc50", "Sell 50 CD’s – MM Platinum", 50, checkCDSoldUnlocked, Achievement.ImageType.Swag);
		Achievement cd100 = new Achievement("sc100", "Sell 100 CD’s – MM Diamond", 100, checkCDSoldUnlocked, Achievement.ImageType.Swag);
        Achievement poster10 = new Achievement("sp10", "Sell 10 posters – Beginner Interior Decorator", 10, checkPostersSoldUnlocked, Achievement.ImageType.Swag);
        Achievement poster25 = new Achievement("sp25", "Sell 25 posters – Intermediate Interior Decorator", 25, checkPostersSoldUnlocked, Achievement.ImageType.Swag);
        Achievement poster50 = new Achievement("sp50", "Sell 50 posters – Advanced Interior Decorator", 50, checkPostersSoldUnlocked, Achievement.ImageType.Swag);
        Achievement poster100 = new Achievement("sp100", "Sell 100 posters – Pro Interior Decorator", 100, checkPostersSoldUnlocked, Achievement.ImageType.Swag);
		// Added interleaved by tier (CD, shirt, poster at 10, then the same three at 25, and so
		// on), which sets their display order.
		Achievements.Add(cd10);
		Achievements.Add(shirt10);
		Achievements.Add(poster10);
		Achievements.Add(cd25);
		Achievements.Add(shirt25);
		Achievements.Add(poster25);
		Achievements.Add(cd50);
		Achievements.Add(shirt50);
		Achievements.Add(poster50);
		Achievements.Add(cd100);
		Achievements.Add(shirt100);
		Achievements.Add(poster100);
		//RECORDING:
		CheckUnlocked checkRecordingsUnlocked = (int numRecordings) => { return Player.Instance.studio.PerformanceHistory.Count >= numRecordings; };
        // Counts entries in the studio's PerformanceHistory; the EP at 5 and the album at 10 are
        // plain count thresholds on that list.
        Achievement singleAch = new Achievement("rs", "Recorded a single – Lay One Down", 1, checkRecordingsUnlocked, Achievement.ImageType.Music);
        Achievement epAch = new Achievement("rep", "Recorded an EP – 5 singles – Glass Half Full", 5, checkRecordingsUnlocked, Achievement.ImageType.Music);
        Achievement fullAlbumAch = new Achievement("ra", "Recorded an Album – 10 singles – The Whole 10 Yards", 10, checkRecordingsUnlocked, Achievement.ImageType.Music);
        Achievement secondAlbumAch = new Achievement("rsa", "Recorded your second Album – 20 singles – The Sequel", 20, checkRecordingsUnlocked, Achievement.ImageType.Music);
		Achievements.Add(singleAch);
		Achievements.Add(epAch);
		Achievements.Add(fullAlbumAch);
		Achievements.Add(secondAlbumAch);
		//Tour
		CheckUnlocked checkProvinceTourUnlocked = (int province) =>
		{ 
			// Only evaluated while a tour is active and at its final venue. The parameter is a
			// Map.ProvinceNames value carried as an int and cast back, and TourSpansProvence
			// decides whether that province is covered.
			if(TourProfileData.ActiveTour == null || !TourProfileData.ActiveTour.FinalVenue)
				return false;
			return TourProfileData.ActiveTour.TourSpansProvence((Map.ProvinceNames)province); 
		};

        // Each parameter is the province enum cast to int, so the shared lambda can recover which
        // province to test.
        Achievement tournfld = new Achievement("tournfld", "Tour Newfoundland (all cities in one tour) – Rock-Star", (int)Map.ProvinceNames.NewfoundlandLabrador, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement tournsAch = new Achievement("tourns", "Tour Nova Scotia (all cities in one tour) – Bluenoser", (int)Map.ProvinceNames.NovaScotia, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement pei = new Achievement("tourpei", "Tour Prince Edward Island (all cities in one tour) - Islander", (int)Map.ProvinceNames.PEI, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement tournb = new Achievement("tournb", "Tour New Brunswick (all cities in one tour) – Tons Of Funswick", (int)Map.ProvinceNames.NewBrunswick, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement qb = new Achievement("tourqb", "Tour Quebec (all cities in one tour) – La Belle Province", (int)Map.ProvinceNames.Quebec, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement ontario = new Achievement("touront", "Tour Ontario (all cities in one tour) – Upper Canadian", (int)Map.ProvinceNames.Ontario, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement tourmtb = new Achievement("tourmtb", "Tour Manitoba (all cities in one tour) – Prairie Dog", (int)Map.ProvinceNames.Manitoba, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement sask = new Achievement("toursask", "Tour Saskatchewan (all cities in one tour) - Flatlander", (int)Map.ProvinceNames.Saskatchewan, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement alb = new Achievement("touralb", "Tour Alberta (all cities in one tour) – Wild Rose Rocker", (int)Map.ProvinceNames.Alberta, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement bc = new Achievement("tourbc", "Tour British Columbia (all cities in one tour) – Mountain Climber", (int)Map.ProvinceNames.BritishColumbia, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement yukon = new Achievement("touryukon", "Tour Yukon (all cities in one tour) - Klondiker", (int)Map.ProvinceNames.Yukon, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement nwt = new Achievement("tournwt", "Tour Northwest Territories (all cities in one tour) – Light Up The North", (int)Map.ProvinceNames.NorthwestTerritories, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievement nun = new Achievement("tournun", "Tour Nunavut (all cities in one tour) – Arctic Warrior", (int)Map.ProvinceNames.Nunavut, checkProvinceTourUnlocked, Achievement.ImageType.Touring);
        Achievements.Add(tournfld);
        Achievements.Add(tournsAch);
        Achievements.Add(pei);
        Achievements.Add(tournb);
        Achievements.Add(qb);
        Achievements.Add(ontario);
        Achievements.Add(tourmtb);
        Achievements.Add(sask);
        Achievements.Add(alb);
        Achievements.Add(bc);
        Achievements.Add(yukon);
        Achievements.Add(nwt);
        Achievements.Add(nun);
		// mini gameplay
		CheckUnlocked checkMiniGameUnlocked = (int numFourStarSongs) => { return Player.Instance.performanceHistory.NumSongsFourStarred() >= numFourStarSongs; };
        // Threshold on NumSongsFourStarred from the player's performance history, e.g. 10s4s needs
        // ten such songs.
        Achievement fourStarAch = new Achievement("5s4s", "Completed 5 songs with 4 stars or higher– Beginner Mini-Game Guru", 5, checkMiniGameUnlocked, Achievement.ImageType.Music);
		Achievement fourStarAch10 = new Achievement("10s4s", "Completed 10 songs with 4 stars or higher– Intermediate Mini-Game Guru", 10, checkMiniGameUnlocked, Achievement.ImageType.Music);
        Achievement fourStarAch25 = new Achievement("25s4s", "Completed 25 songs with 4 stars or higher – Advanced Mini-Game Guru", 25, checkMiniGameUnlocked, Achievement.ImageType.Music);
        Achievement fourStarAch50 = new Achievement("50s4s", "Completed 50 songs with 4 stars or higher– Pro Mini-Game Guru", 50, checkMiniGameUnlocked, Achievement.ImageType.Music);
        Achievements.Add(fourStarAch);
		Achievements.Add(fourStarAch10);
		Achievements.Add(fourStarAch25);
		Achievements.Add(fourStarAch50);
		// First tour completed
		CheckUnlocked checkFirstTour =  (int x) => {
			// Requires an active tour at its final venue with Length above 1, so a single-venue
			// tour never counts; the int parameter is ignored and passed as 0.
			if(TourProfileData.ActiveTour == null || !TourProfileData.ActiveTour.FinalVenue)
				return false;
			if(TourProfileData.ActiveTour.Length <= 1)
				return false;
			return true;
		};
		Achievement firstTour = new Achievement("firsttour", "Completed your first tour - Tourist", 0, checkFirstTour, Achievement.ImageType.Touring);
		Achievements.Add(firstTour);
		// Free stadium bonus
		CheckUnlocked checkFreeStadium = (int x) => {
			// True only while the current venue's Name is exactly Arena and its TicketPrice is
			// exactly 0; the int parameter is unused.
			if(TourProfileData.ActiveTour != null && TourProfileData.ActiveTour.currentVenue.Name == "Arena" && TourProfileData.ActiveTour.currentVenue.TicketPrice == 0)
				return true;
			return false;
		};
		Achievement freeStadium = new Achievement("freestadium", "Play a free Stadium Show – Philanthropist", 0, checkFreeStadium, Achievement.ImageType.Touring);
		Achievements.Add(freeStadium);
		// National
		CheckUnlocked checkNational = (int campaignType) => {
			// The parameter is a Promotion.AdType cast to int. Every town in GameMap must have had
			// a campaign of that type; one town without it makes the result false, and an empty
			// map yields true.
			foreach (Town town in Player.Instance.map.GameMap){
                if (!town.AdCampaignHasExisted[(Promotion.AdType) campaignType])
					return false;
			}
			return true;
		};
		// Each national entry passes its own AdType value as the parameter, so all four share one
		// lambda.
		Achievement nationalFlyerAchievement = new Achievement("natflyer", "National flyer campaign – a flyer campaign in every city", (int)Promotion.AdType.flyers, checkNational, Achievement.ImageType.Advertising);
		Achievement nationalPrintAchievement = new Achievement("natprint", "National print campaign – a flyer campaign in every city", (int)Promotion.AdType.print, checkNational, Achievement.ImageType.Advertising);
		Achievement nationalRadioAchievement = new Achievement("natradio", "National radio campaign – a flyer campaign in every city", (int)Promotion.AdType.radio, checkNational, Achievement.ImageType.Advertising);
        Achievement nationalTeleAchievement = new Achievement("nattele", "National television campaign – a flyer campaign in every city", (int)Promotion.AdType.broadcast, checkNational, Achievement.ImageType.Advertising);
		Achievements.Add(nationalFlyerAchievement);
		Achievements.Add(nationalPrintAchievement);
		Achievements.Add(nationalRadioAchievement);
		Achievements.Add(nationalTeleAchievement);
		// regional
		CheckUnlocked checkRegional = (int campaignType) => {
			// Unlocks when at least one province has had the campaign type in all of its towns.
			// retVar is set to true for each province, cleared by the first town lacking the
			// campaign, and a province that ends still true returns at once; a province with no
			// towns therefore counts as covered. If every province fails, false is returned.
			bool retVar = false;
			foreach(Map.ProvinceNames province in System.Enum.GetValues(typeof(Map.ProvinceNames))){
				retVar = true;
				foreach(Town town in Player.Instance.map.GetProvince(province)){
                    if (!town.AdCampaignHasExisted[(Promotion.AdType)campaignType]){
						retVar = false;
						break;
					}
				}
				if (retVar)
					return true;
			}
			return retVar;
		};
        Achievement regionalFlyerAchievement = new Achievement("regionalflyer", "Regional flyer campaign – a flyer campaign in every city in one province", (int)Promotion.AdType.flyers, checkRegional, Achievement.ImageType.Advertising);
		Achievement regionalPrintAchievement = new Achievement("regionalprint", "Regional print campaign – a print campaign in every city in one province", (int)Promotion.AdType.print, checkRegional, Achievement.ImageType.Advertising);
		Achievement regionalRadioAchievement = new Achievement("regionalradio", "Regional radio campaign – a radio campaign in every city in one province", (int)Promotion.AdType.radio, checkRegional, Achievement.ImageType.Advertising);
        Achievement regionalTeleAchievement = new Achievement("regionaltele", "Regional television campaign – a television campaign in every city in one province", (int)Promotion.AdType.broadcast, checkRegional, Achievement.ImageType.Advertising);
		Achievements.Add(regionalFlyerAchievement);
		Achievements.Add(regionalPrintAchievement);
		Achievements.Add(regionalRadioAchievement);
		Achievements.Add(regionalTeleAchievement);
        // loan repayment speed
        loanPaybackAchievement = new Achievement("loanpayback5", "Pay back a loan within 5 turns – Honest Abe", 0, null, Achievement.ImageType.Money);
        Achievements.Add(loanPaybackAchievement);
        CheckUnlocked checkSuperStar = (int weekNum) =>
        {
            // The parameter is the latest allowed week: true while Calendar.Week is 25 or less and
            // the current GearLevel equals 2, so after week 25 it can no longer unlock.
            if(Calendar.Instance.Week <= weekNum && Player.Instance.gear.CurrentGear.GearLevel == 2)
                return true;
            return false;
        };
        superStarGearAchievement = new Achievement("ssgear25", "Upgrade to Superstar Gear within 25 turns – Geared Up", 25, checkSuperStar, Achievement.ImageType.Music);
        Achievements.Add(superStarGearAchievement);
        // No delegate; unlocked only by UnlockPracticeSong.
        practiceSongAchievement = new Achievement("spractice1", "Practice a song", 1, null, Achievement.ImageType.Music);
        Achievements.Add(practiceSongAchievement);
		CheckUnlocked check5StarTour = (int x) => {
			// Needs an active tour at its final venue with Length of at least 5 and an
			// AveragePerformance of 0.8 or more; an average of 0.79 fails however long the tour
			// is.
			if(TourProfileData.ActiveTour == null || !TourProfileData.ActiveTour.FinalVenue || TourProfileData.ActiveTour.Length < 5)
                return false;

		    if (TourProfileData.ActiveTour.AveragePerformance() >= (80 / 100.0f))
				return true;
			return false;
		};
		Achievement fiveStarTour = new Achievement("5citytour5stars", "Completed a 5 city tour with 5 stars – Pro Tourist", 0, check5StarTour, Achievement.ImageType.Touring);
		Achievements.Add(fiveStarTour);
        // No delegate; unlocked only by CheckFiveStarSingle.
        fiveStarSingleAchievement = new Achievement("5starsingle", "Recorded a 5 star single – Chart Topper", 0, null, Achievement.ImageType.Music);
        Achievements.Add(fiveStarSingleAchievement);
	}

   

    /// <summary>
    /// Walks Achievements in order and returns only those unlocked by this call, or an empty list.
    /// An entry counts as already unlocked only if its key is present and true; a key missing from
    /// UnlockedValues, which can happen after ReadSaveData, is treated as locked. Locked entries
    /// with a delegate are evaluated with their OptionalDelegateParam. Entries already unlocked
    /// only refresh CachedUnlockedValue, and their delegates are not re-run, so an unlock is never
    /// revoked.
    /// </summary>
    public List<Achievement> CheckNewAchievements()
	{
        var newAchievements = new List<Achievement>();
        // The saves inside the loop and the final save fall between this PushSaveBatch and the
        // PopSaveBatch at the end, so the two calls must stay paired.
        ProfileManager.PushSaveBatch();
		for (int i = 0; i < Achievements.Count; i++) {
			Achievement achievement = Achievements[i];
		    var unlocked = false;
            if(UnlockedValues.ContainsKey(achievement.SaveKey))
                unlocked = UnlockedValues[achievement.SaveKey];

            if (!unlocked)
            {
                // check code for unlock
                if (achievement.checkUnlockedFunc != null)
                {
                    // Delegate-less entries never reach this call, so the loan, practice and
                    // five-star-single achievements never unlock through this loop.
                    bool retVal = achievement.checkUnlockedFunc((achievement.OptionalDelegateParam));

                    if (retVal)
                    {
                        newAchievements.Add(achievement);
                        UnlockedValues[achievement.SaveKey] = retVal;
                        ProfileManager.Save();
                        achievement.CachedUnlockedValue = retVal;
                    }
                }
            }
            else
            {
                // Keeps the cache in step with stored flags, including flags restored by
                // ReadSaveData.
                achievement.CachedUnlockedValue = unlocked;
            }
		}
        // This save runs even when nothing new unlocked.
        ProfileManager.Save();
        ProfileManager.PopSaveBatch();
        return newAchievements;
	}

    /// <summary>
    /// Returns the loan achievement only on the call that unlocks it; otherwise it returns null,
    /// including when it was already unlocked. It unlocks when the loan is no longer Active and its
    /// Age is under 5, so Age 4 qualifies and Age 5 does not. The flag is saved immediately.
    /// </summary>
    public Achievement CheckLoanAchievement(Loan loan)
    {
        if (UnlockedValues.ContainsKey(loanPaybackAchievement.SaveKey) && UnlockedValues[loanPaybackAchievement.SaveKey])
			return null;
		bool unlocked = !loan.Active && loan.Age < 5; // loan just changed to inactive so age will be correct
		if(unlocked)
		{
			UnlockedValues[loanPaybackAchievement.SaveKey] = true;
            ProfileManager.Save();
			return loanPaybackAchievement;
		}
		return null;
	}
	/// <summary>
	/// Unlocks the practice achievement unconditionally on the first call and returns it; later
	/// calls return null. The flag is changed in memory only, with no ProfileManager.Save call
	/// here.
	/// </summary>
	public Achievement UnlockPracticeSong()
	{
		if (UnlockedValues.ContainsKey(practiceSongAchievement.SaveKey) && UnlockedValues[practiceSongAchievement.SaveKey])
			return null;
        UnlockedValues[practiceSongAchievement.SaveKey] = true;
        return practiceSongAchievement;
	}

    /// <summary>
    /// Unlocks on a performance strictly above 0.8, so exactly 0.8 does not qualify, unlike the
    /// tour check's 0.8 or more. Returns the achievement only on the unlocking call, else null;
    /// like UnlockPracticeSong it sets the flag without calling Save.
    /// </summary>
    public Achievement CheckFiveStarSingle(float performance)
    {
        if (UnlockedValues.ContainsKey(fiveStarSingleAchievement.SaveKey) && UnlockedValues[fiveStarSingleAchievement.SaveKey])
			return null;
        
        // hard coded

		if(performance > .8f)
		{
			UnlockedValues[fiveStarSingleAchievement.SaveKey] = true;
			return fiveStarSingleAchievement;
		}
		return null;
    }

	/// <summary>
	/// Replaces UnlockedValues with a fresh dictionary holding every achievement key as false and
	/// clears each CachedUnlockedValue. Used at construction, on reset and when loaded data has the
	/// wrong shape.
	/// </summary>
	private void AssignDefaultValues()
	{
        UnlockedValues = new Dictionary<string, bool>();
		foreach(Achievement achievement in Achievements)
		{
			UnlockedValues[achievement.SaveKey] = false;
            achievement.CachedUnlockedValue = false;
		}
	}

	/// <summary>
	/// Direct indexer read: a key absent from UnlockedValues throws KeyNotFoundException rather
	/// than returning false.
	/// </summary>
	public bool isKeyUnlocked(string key)
	{
		return UnlockedValues[key];
	}

    /// <summary>
    /// Returns the live dictionary, not a copy, so later unlocks change the same object that was
    /// handed out.
    /// </summary>
    public object CollectSaveData()
    {
        return UnlockedValues;
    }

    /// <summary>
    /// Accepts loaded data only as a Dictionary&lt;string, object&gt;; anything else, including
    /// null, resets to defaults. Each value is unboxed with a bool cast, so a non-bool value throws
    /// InvalidCastException. The new dictionary holds exactly the loaded keys, and
    /// CachedUnlockedValue is not touched here.
    /// </summary>
    public void ReadSaveData(object jsonObj)
    {
        var savedValues = jsonObj as Dictionary<string, object>;

        if (savedValues == null)
        {
            AssignDefaultValues();
            return;
        }

        var newDict = new Dictionary<string, bool>();
        foreach (var kvp in savedValues)
        {
            newDict[kvp.Key] = (bool)kvp.Value;
        }
        UnlockedValues = newDict;
    }

    /// <summary>
    /// Resets every flag to locked through AssignDefaultValues.
    /// </summary>
    public void ResetProfileData()
    {
        AssignDefaultValues();
    }
}
