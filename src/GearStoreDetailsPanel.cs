/*
 * Fills the panel with one gear type's name, description and picture, plus its cost and a buy
 * button when its level is above the player's current gear, or an owned notice otherwise. A
 * confirmed purchase charges the bank, equips the gear, refreshes the buy panel's list, then calls
 * Show again. Show must run before confirming, since it sets the displayed gear.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearStoreDetailsPanel : MonoBehaviour
{
    public GearStoreBuyPanel buyPanel;
    public Text typeName;
    public Text description;
    public Text cost;
    public Text alreadyOwned;
    public Image picture;
    public Button confirmButton;

    /// <summary>
    /// Set by Show and read by OnConfirmButton.
    /// </summary>
    private GearType displayedGear;

    public void Show(GearType type)
    {
        gameObject.SetActive(true);
        displayedGear = type;

        typeName.text = type.Name;
        description.text = type.Description;
        picture.sprite = type.Sprite;

        // Only a strictly higher level is buyable: showing level 2 while level 3 is equipped gives
        // the owned notice.
        if (displayedGear.GearLevel > Player.Instance.gear.CurrentGear.GearLevel)
        {
            cost.gameObject.SetActive(true);
            // C0 formats as currency with no decimal places.
            cost.text = type.Cost.ToString("C0");
            confirmButton.gameObject.SetActive(true);

            alreadyOwned.gameObject.SetActive(false);
        }
        else
        {
            cost.gameObject.SetActive(false);
            confirmButton.gameObject.SetActive(false);

            alreadyOwned.gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnConfirmButton()
    {
        UISound.Click();

        GearType currGear = Player.Instance.gear.CurrentGear;

        // The level is checked again here, because the current gear may have changed since Show
        // ran.
        if (displayedGear.GearLevel > currGear.GearLevel)
        {
            if (Player.Instance.bank.TryAdjustBalance(-displayedGear.Cost, BalanceChange.ChangeCause.GearPurchase))
            {
                Player.Instance.gear.CurrentGear = displayedGear;
                buyPanel.UpdateGearList();
                // Now that this gear is current, redrawing hides the cost and button.
                Show(displayedGear);
            }
            else
            {
                Bank.ShowInsufficientFundsMessage(displayedGear.Cost);
            }
        }
    }
}
