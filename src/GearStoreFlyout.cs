/*
 * Drives the gear store's location flyout. When enabled, it sets the flyout's first action to open
 * the buy panel; its dialogue shows the intro text on the first call and the return text
 * afterwards.
 */
using LanreBex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class GearStoreFlyout : FlyoutPanel {
	public FlyoutPanel BuyPanel;
    public bool visited = false;

    public static string returnDialogue = "gear_return";
    public static string introDialogue = "gear_intro";

    public override bool HasTutorialContent {
        get {
            return true;
        }
    }

    public override string TutorialKey {
        get {
            return gameObject.name;
        }
    }

	void OnEnable(){
		SetupButtons();
	}
	
	void SetupButtons(){
		((LocationFlyout)flyoutBase).SetAction1("Buy Gear", () => BuyGearAction());
	}
	
	void BuyGearAction(){
		flyoutBase.OpenPanel(BuyPanel);
	}

	public override void DoDialogue(){
		((LocationFlyout)flyoutBase).DialogueText.text = ChooseDialogue();
	}
	
	private string ChooseDialogue(){
		string dialogueKey;

		if(this.visited){
			dialogueKey = returnDialogue;
		}else{
			// Set on the first dialogue, so later calls on this instance use the return text.
			this.visited = true;
			dialogueKey = introDialogue;
		}

		return Localization.Get(dialogueKey);
	}
}
