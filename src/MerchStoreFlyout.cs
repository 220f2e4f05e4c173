/*
 * Entry flyout of the merch store. On each enable it binds the flyout's two action buttons to open
 * the markup and purchase subpanels. Its dialogue shows the intro text the first time and the
 * return text afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchStoreFlyout : FlyoutPanel
{
    public static string returnDialogue = "merch_main_returnDialogue";
    public static string introDialogue = "merch_main_introDialogue";

    public FlyoutPanel MoreInfoPanel;
    public FlyoutPanel SetCostsPanel;
    public FlyoutPanel PurchaseStockPanel;
 
    /// <summary>
    /// Set by ChooseDialogue the first time dialogue is shown, so the intro appears once per
    /// instance.
    /// </summary>
    public bool visited = false;

    public override bool HasTutorialContent
    {
        get
        {
            return true;
        }
    }

    public override string TutorialKey
    {
        get
        {
            // The tutorial key is the GameObject's name, so renaming the object changes the key.
            return this.gameObject.name;
        }
    }

    //**********************//

    void OnEnable()
    {
        // Actions are rebound on each enable, so they point at this flyout's subpanels whenever it
        // is shown again.
        SetupButtons();
    }

    void SetupButtons()
    {
        flyoutBase.SetAction1("Set Markup", delegate
        {
            SetCostsAction();
        });

        flyoutBase.SetAction2("Purchase Merch", delegate
        {
            PurchaseStockAction();
        });
    }

    void MoreInfoAction()
    {
        flyoutBase.OpenPanel(MoreInfoPanel);
    }

    void SetCostsAction()
    {
        flyoutBase.OpenPanel(SetCostsPanel);
    }

    void PurchaseStockAction()
    {
        flyoutBase.OpenPanel(PurchaseStockPanel);
    }

    public override void DoDialogue()
    {
        flyoutBase.DialogueText.text = ChooseDialogue();
    }

    string ChooseDialogue()
    {
        string key = "";

        if (visited)
        {
            key = returnDialogue;
        }
        else
        {
            visited = true;
            key = introDialogue;
        }

        return Localization.Get(key);
    }
}
