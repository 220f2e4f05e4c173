/*
 * Lists the loans the player holds by giving LoanListPanel the bank's held loans and a localized
 * empty-list text, and picks its dialogue from how many loans are held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Panel that shows all of the loans that the player currently has
public class HeldLoansPanel : LoanListPanel {

    private const string loansNone_dialogue = "bank_viewLoansDialogue_none";
    private const string loansMax_dialogue = "bank_viewLoansDialogue_max";
    private const string loansHeld_dialogue = "bank_viewLoansDialogue_held";

    private const string noLoansToDisplayKey = "bank_viewLoans_noLoansToDisplayText";

    protected override IList<Loan> Loans
    {
        get { return Player.Instance.bank.HeldLoans; }
    }

    protected override string EmptyListString
    {
        get { return Localization.Get(noLoansToDisplayKey); }
    }

    // Do text above the preview
    public override void DoDialogue()
    {
        int loanListSize = Loans.Count;

        string dialogue;
        // Zero loans gives the none line, and exactly Bank.MaxHeldLoans gives the max line with
        // the band name filled into its format. Any other count gives the held line. The case
        // label requires MaxHeldLoans to be a constant.
        switch(loanListSize)
        {
            case 0:
                dialogue = Localization.Get(loansNone_dialogue);
                break;
            case Bank.MaxHeldLoans:
                dialogue = string.Format(Localization.Get(loansMax_dialogue),
                    Player.Instance.GetBandNameWithDefaultName("your artists"));
                break;
            default:
                dialogue = Localization.Get(loansHeld_dialogue);
                break;
        }

        flyoutBase.DialogueText.text = dialogue;
    }
}
