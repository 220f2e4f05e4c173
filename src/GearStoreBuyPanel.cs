/*
 * Lists every gear type as a button entry. Each time the panel is enabled, the old entries are
 * destroyed and rebuilt from the GearTypes singleton, and the details panel is hidden. Choosing an
 * entry shows the budgeting teachable moment and then that type's details.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GearStoreBuyPanel : FlyoutPanel{

    public GameObject gearListParent;
    public GearStoreListEntry gearListEntryPrefab;
    public Button backButton;

    public GearStoreDetailsPanel detailsPanel;

    List<GearStoreListEntry> gearListEntries = new List<GearStoreListEntry>();

    void Awake(){
        backButton.onClick.AddListener(flyoutBase.BackButtonClicked);
    }

    void OnEnable(){
        UpdateGearList();
        detailsPanel.Hide();
    }

    public void UpdateGearList(){
        foreach(GearStoreListEntry entry in gearListEntries){
            GameObject.Destroy(entry.gameObject);
        }

        gearListEntries.Clear();

        foreach(GearType type in ScriptableSingleton<GearTypes>.Instance.Types){
            AddGearListEntryForType(type);
        }
    }

    public void OnGearTypeSelected(GearType type){
        TeachableMoment moment = new TeachableMoment("Teachable_Budgeting");
        moment.Show();

        detailsPanel.Show(type);
    }

    private void AddGearListEntryForType(GearType type){
        GearStoreListEntry entry = Instantiate(gearListEntryPrefab);
        // Passing false keeps the prefab's local layout instead of preserving its world position
        // under the new parent.
        entry.transform.SetParent(gearListParent.transform, false);
        entry.Init(this, type);
        gearListEntries.Add(entry);
    }
}
