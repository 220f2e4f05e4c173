/*
 * Fills the expense view with the band's payroll and the total minimum payment of held loans, and
 * lists one row per held loan. Rows are created on enable with alternating background sprites and
 * destroyed on disable; loansToShow tracks them between the two calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ExpenseInfoPanel : MonoBehaviour
{
    public Text expensesPerMonthAmountLabel;
    public Text expensesPerWeekAmountLabel;
    public Text payrollAmountLabel;
    public Text fromLoansAmountLabel;
    public GameObject LoanDataDisplayPanel;
    public GameObject LoanInfoLinePrefab;
    private List<LogBookLoanExpenseInfo> loansToShow;
    public Sprite lineSprite1;
    public Sprite lineSprite2;

    /// <summary>
    /// Read live from the bank each time, so the rows reflect the loans held at the moment the
    /// panel is enabled.
    /// </summary>
    public IList<Loan> CurrentLoans { get { return Player.Instance.bank.HeldLoans; } }

    public IList<LogBookLoanExpenseInfo> LoansToShow { get { return loansToShow; } }

    void OnEnable()
    {
        UpdateLabels();
        BuildLoanDataDisplay();
    }

    void OnDisable()
    {
        // Relies on OnEnable having run BuildLoanDataDisplay, which creates loansToShow. The list
        // is cleared, not recreated, and is reused on the next enable.
        foreach (var log in loansToShow)
        {
            Destroy(log.gameObject);
        }
        loansToShow.Clear();
    }

    private void UpdateLabels()
    {
        float payroll = Player.Instance.bank.BandsPayroll;
        // Payroll is shown twice, once with cents and once rounded to whole dollars, e.g. 1234.56
        // becomes $1,234.56 and $1,235.
        payrollAmountLabel.text = string.Format("${0:#,0.00}", payroll);
        expensesPerMonthAmountLabel.text = string.Format("${0:#,0}", payroll);

        // Sum of MinPayment over held loans, shown in the same two formats; with no loans both
        // labels read zero.
        float loansExpence = TotalLoanMinPayment();
        fromLoansAmountLabel.text = string.Format("${0:#,0.00}", loansExpence);
        expensesPerWeekAmountLabel.text = string.Format("${0:#,0}", loansExpence);
    }

    private void BuildLoanDataDisplay()
    {
        if (loansToShow == null)
            loansToShow = new List<LogBookLoanExpenseInfo>();

        int lineIndex = 0;
        foreach (var loan in CurrentLoans)
        {
            // lineIndex sets the alternating row background and is passed to the row's Init.
            CreateAndAddLoanInfoLine(loan, lineIndex++);
        }
    }

    private void CreateAndAddLoanInfoLine(Loan loan, int lineIndex)
    {
        GameObject lineResource = Instantiate(LoanInfoLinePrefab);
        lineResource.transform.SetParent(LoanDataDisplayPanel.transform, true);
        lineResource.transform.localScale = Vector3.one;
        LogBookLoanExpenseInfo lineScript = lineResource.GetComponent<LogBookLoanExpenseInfo>();
        
		//set background sprite colour
        Image image = lineResource.GetComponent<Image>();
        // Even indices take lineSprite1 and odd ones lineSprite2, so rows 0, 1 and 2 get sprites
        // 1, 2 and 1.
        image.sprite = (lineIndex % 2 == 0) ? lineSprite1 : lineSprite2;
      
		//Initial values for the log
        lineScript.Init(loan, lineIndex);
        loansToShow.Add(lineScript);
    }

    private float TotalLoanMinPayment()
    {
        float totalLoanPaymentThisWeek = 0;
        foreach (var loan in CurrentLoans)
        {
            totalLoanPaymentThisWeek += loan.MinPayment;
        }
        return totalLoanPaymentThisWeek;
    }
}
