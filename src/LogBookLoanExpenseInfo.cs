using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One held loan's line in the log book's expenses panel.
/// </summary>
public class LogBookLoanExpenseInfo : MonoBehaviour
{
    public Text loanNameLabel;
    public Text amountOwedLabel;
    public Text weeklyPaymentLabel;

    /// <summary>
    /// lineIndex is the line's 0-based place in the list, so the first line reads "Loan 1".
    /// </summary>
    public void Init(Loan loan, int lineIndex)
    {
        loanNameLabel.text = string.Format("Loan {0}", lineIndex + 1);
        amountOwedLabel.text = string.Format("${0:#,0.00}", loan.CurrentValue);
        weeklyPaymentLabel.text = string.Format("${0:#,0.00}", loan.MinPayment);
    }
}
