/*
 * Keeps one Town for each entry in TownsList and answers queries about fans, provinces and visits.
 * Awake builds the towns, hooks each calendar tick to deplete every town's advertising and
 * fatigue, and registers for profile saving. Save data is a dictionary keyed by each town's unique
 * name. Loading fills towns that already exist, then recovers the home town from whichever town is
 * flagged IsHomeTown. SetupAsHomeTown clears the flag on the previous home town before setting it
 * on the new one.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour, IProfileData {
    public enum ProvinceNames {
        BritishColumbia,
        Alberta,
        Saskatchewan,
        Manitoba,
        Ontario,
        Quebec,
        NovaScotia,
        NewfoundlandLabrador,
        Yukon,
        Nunavut,
        NorthwestTerritories,
        NewBrunswick,
        PEI,
    }

    public List<Town> GameMap;
    private Town homeTown;

    /// <summary>
    /// Maps each enum value to its display name. A value outside the enum falls through the switch
    /// and throws ArgumentException.
    /// </summary>
    public static string PrettyProvinceName(ProvinceNames province) {
        switch (province) {
            case ProvinceNames.Alberta:
                return "Alberta";
            case ProvinceNames.BritishColumbia:
                return "British Columbia";
            case ProvinceNames.Manitoba:
                return "Manitoba";
            case ProvinceNames.NewBrunswick:
                return "New Brunswick";
            case ProvinceNames.NewfoundlandLabrador:
                return "Newfoundland and Labrador";
            case ProvinceNames.NorthwestTerritories:
                return "Northwest Territories";
            case ProvinceNames.NovaScotia:
                return "Nova Scotia";
            case ProvinceNames.Nunavut:
                return "Nunavut";
            case ProvinceNames.Ontario:
                return "Ontario";
            case ProvinceNames.PEI:
                return "Prince Edward Island";
            case ProvinceNames.Quebec:
                return "Quebec";
            case ProvinceNames.Saskatchewan:
                return "Saskatchewan";
            case ProvinceNames.Yukon:
                return "Yukon";
        }
        throw new ArgumentException("province");
    }

    public string SaveDataKey {
        get { return "Map"; }
    }

    public int TownCount {
        get { return GameMap.Count; }
    }

    public int TownsVisited {
        get {
            int count = 0;
            for (int i = 0; i < Player.Instance.map.GameMap.Count; i++) {
                if (GameMap[i].Visited) {
                    count++;
                }
            }

            return count;
        }
    }

    public bool HasHomeTown
    {
        get { return homeTown != null; }
    }

    public Town HomeTown {
        get {
            // should by no means happen because Player initializes it with the setter
            if (homeTown == null) {
                Debug.LogError("HomeTown not initialized! Bootstrapping hometown");
                // Falls back to the first town in TownsList order and sets it up with the home
                // town's starting fans.
                Town town = GameMap.FirstOrDefault();
                SetupAsHomeTown(town);
            }
            return homeTown;
        }
        // The setter only stores the reference, while SetupAsHomeTown also updates the flag and
        // the fans.
        set { homeTown = value; }
    }

    // Use this for initialization
    public void Awake() {
        GameMap = new List<Town>();
        TownsList.Towns.ForEach(
            x => GameMap.Add(new Town(x)));

        Calendar.Instance.Tick += (c) => OnTimeAdvanced();
        ProfileManager.AddProfileData(this);
    }

    /// <summary>
    /// Runs on every calendar tick. It returns false, which is what Payroll's handler returns when
    /// it shows no notice.
    /// </summary>
    bool OnTimeAdvanced() {
        GameMap.ForEach(x => x.DepleteAdvertising());
        GameMap.ForEach(x => x.DepleteFatigue());
        return false;
    }

    public void ResetProfileData() {
        // Builds new Town objects rather than resetting the existing ones, so none is home yet.
        GameMap.Clear();
        TownsList.Towns.ForEach(x => GameMap.Add(new Town(x)));
        // HasHomeTown reports false until a home town is set up again.
        homeTown = null;
    }

    public List<Town> GetProvince(ProvinceNames name) {
        return GameMap.Where(town => town.Province == name).ToList();
    }

    public int GetFans() {
        int fans = 0;
        GameMap.ForEach(x => fans += x.Fans);
        return fans;
    }

    public float FansInProvince(ProvinceNames prov) {
        // Filters through GetProvince, so a province with no towns yields 0.
        var provincialTowns = GetProvince(prov);
        float fansInProv = 0;
        provincialTowns.ForEach(x => fansInProv += x.Fans);
        return fansInProv;
    }

    public Town RandomTown() {
        return GameMap.GetRandom();
    }

    public void SetupAsHomeTown(Town town) {
        Town oldHomeTown = GameMap.Find(x => x.IsHomeTown);
        if (oldHomeTown != null) {
            oldHomeTown.IsHomeTown = false;
        }

        HomeTown = town;
        town.IsHomeTown = true;
        // Overwrites any fans the town already had with the configured starting value.
        town.Fans = ScriptableSingleton<FanSettings>.Instance.HomeTownStartingFans;
        // The label shows the new town even when its fans stay the same.
        HomeTownInfo.FansChanged();
    }

    public bool HandleFanSpread() {
        return false;
    }

    public object CollectSaveData() {
        Dictionary<string, object> jsonObject = new Dictionary<string, object>();
        foreach (var town in GameMap) {
            // UniqueName is the dictionary key, so each town needs a distinct one for its data to
            // be kept.
            jsonObject[town.UniqueName] = town.ToJson();
        }

        return jsonObject;
    }

    public void ReadSaveData(object jsonObject) {
        var data = jsonObject as Dictionary<string, object>;
        foreach (var town in GameMap) {
            // Looks up each existing town by name. A save missing a town's key throws
            // KeyNotFoundException, and saved names with no matching town are ignored.
            town.FromJson(data[town.UniqueName]);
        }

        // If no loaded town is flagged, this is null, and the HomeTown getter falls back to the
        // first town on its next access.
        HomeTown = GameMap.Find(x => x.IsHomeTown);
    }
}
