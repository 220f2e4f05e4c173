/*
 * Runs the bank's main flyout panel. On each enable it binds the flyout's two action buttons to
 * open the available-loans and held-loans panels through flyoutBase. Its dialogue is a localized
 * intro line on the first request and a return line after that.
 */
using UnityEngine;
using UnityEngine.UI;

// Class controlling the bank main menu
// Attached to SubScreenContainer_Bank
public class BankPanelController : FlyoutPanel
{

    public static string introDialogue = "bank_main_introDialogue";
    public static string returnDialogue = "bank_main_returnDialogue";

    public FlyoutPanel viewLoansPanel;
    public FlyoutPanel availableLoansPanel;
    public GameObject bankStaticInfo; // Static about box that we aren't using
    public bool visited;

    public override bool HasTutorialContent
    {
        get { return true; }
    }

    public override string TutorialKey
    {
        get { return gameObject.name; }
    }

    Bank bank
    {
        get { return Player.Instance.bank; }
    }

    private void OnEnable()
    {
        SetUpButtons();
    }

    public override void DoDialogue()
    {
        flyoutBase.DialogueText.text = ChooseDialogue();
    }

    string ChooseDialogue()
    {
        string key;
        // The first call flips visited, so only that call returns the intro key; for example, the
        // second DoDialogue shows the return text.
        if (!visited)
        {
            visited = true;
            key = introDialogue;
        }
        else
        {
            key = returnDialogue;
        }

        return Localization.Get(key);
    }

    void SetUpButtons()
    {
        flyoutBase.SetAction1("Available Loans", () =>
        {
            flyoutBase.OpenPanel(availableLoansPanel);
        });

        flyoutBase.SetAction2("Current Loans", () =>
        {
            flyoutBase.OpenPanel(viewLoansPanel);
        });
    }

}
