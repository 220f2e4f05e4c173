/*
 * Holds the player's chosen gear and saves it as that gear's index in the GearTypes list. The
 * setter saves the profile right away. ReadSaveData and ResetProfileData set the field directly,
 * so loading or resetting does not trigger a save.
 */
using System;
using UnityEngine;

public class Gear : IProfileData {
    private GearType currentGear;

    public Gear() {
        ProfileManager.AddProfileData(this);
    }
    public GearType CurrentGear {
        get { return currentGear; }
        set {
            currentGear = value; 
            ProfileManager.Save();
        }
    }

    public string SaveDataKey {
        get { return "Gear"; }
    }

    public object CollectSaveData() {
        return ScriptableSingleton<GearTypes>.Instance.Types.IndexOf(CurrentGear);
    }

    public void ReadSaveData(object jsonObj) {
        int index = MiniJSON.Json.Int32(jsonObj);
        currentGear = ScriptableSingleton<GearTypes>.Instance.Types[index];
    }

    public void ResetProfileData() {
        currentGear = ScriptableSingleton<GearTypes>.Instance.Types[0];
    }
}
