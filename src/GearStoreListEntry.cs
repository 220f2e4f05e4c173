/*
 * A gear list row: Init stores the owning panel and sets the type, whose setter writes the label
 * and shows the possessed marker if the type is the player's current gear; a press reports the
 * type back to the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearStoreListEntry : MonoBehaviour {
	public Text buttonLabel;
	public GameObject possessedIndicator;

    private GearType gearType;
    public GearType GearType {
        get {
            return gearType;
        }
        set {
            gearType = value;
            buttonLabel.text = gearType.Name;
            possessedIndicator.SetActive(gearType == Player.Instance.gear.CurrentGear);
        }
    }

    private GearStoreBuyPanel parentPanel;

    public void Init(GearStoreBuyPanel parentPanel, GearType gearType){
        this.parentPanel = parentPanel;
        this.GearType = gearType;
    }

    public void OnButtonPressed(){
        UISound.Click();
        parentPanel.OnGearTypeSelected(GearType);
    }
}
