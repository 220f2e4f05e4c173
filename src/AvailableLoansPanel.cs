/*
 * Lists the loans the bank currently offers by giving LoanListPanel the bank's available loans, a
 * localized empty-list text, and dialogue that depends on whether any loan is offered. While
 * enabled, the panel is registered with the TutorialManager. On enable it may first show a warning
 * about holding many loans, then refreshes the list, which ends by calling DoDialogue.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

// The panel that shows all of the available loans that can be taken out
public class AvailableLoansPanel : LoanListPanel,ITutorialInfo {

    private const string noLoansAvailableDialogueKey = "bank_availLoans_noLoansDialogue";
    private const string loansAvailableDialogueKey = "bank_availLoans_loansDialogue";
    private const string noLoansAvailableTextKey = "bank_availLoans_noLoansExplaination";

    public override string TutorialKey
    {
        get { return gameObject.name; }
    }

    public override bool HasTutorialContent
    {
        get { return true; }
    }

    public bool ShownHighDebtWarning; // If we have already shown a warning that we have loans at this time this run.

    protected override IList<Loan> Loans
    {
        get { return Player.Instance.bank.AvailableLoans; }
    }

    protected override string EmptyListString
    {
        get { return Localization.Get(noLoansAvailableTextKey); }
    }

    protected int HeldLoansCount
    {
        get
        {
            return Player.Instance.bank.HeldLoans.Count;
        }
    }

    public override void DoDialogue()
    {
        flyoutBase.DialogueText.text = ChooseDialogue();
    }

    private void OnEnable()
    {
        TutorialManager.Push(this);
        // With two or more loans already held, the Teachable_MaxLoans moment is shown; the flag
        // then stops it from showing again on later enables of this panel.
        if (HeldLoansCount >= 2 && !ShownHighDebtWarning)
        {
            TeachableMoment tm = new TeachableMoment("Teachable_MaxLoans");
            tm.Show();
            ShownHighDebtWarning = true;
        }
        RefreshDisplay();
    }

    void OnDisable()
    {
        // Pairs with the Push in OnEnable, so the panel stays registered only while it is enabled.
        TutorialManager.Remove(this);
    }

    string ChooseDialogue()
    {
        string key;
        if (Loans.Count == 0)
        {
            key = noLoansAvailableDialogueKey;
        }
        else
        {
            key = loansAvailableDialogueKey;
        }

        return Localization.Get(key);
    }
}
