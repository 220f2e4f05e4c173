using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Loan information (mainly UI) - Attached to the LoanInfo prefab inside LoanList (on the Canvas)
public class LoanInfoItem : MonoBehaviour
{

    public Button ShowInfoButton;
    public LoanInfoPanel LoanInformation;
    public Text HeaderLabel;
    public Text SubHeaderLabel;

    public Loan ToShow;
    /// <summary>
    /// Filled by LoanListPanel after Init with every other item in the list; null until then.
    /// </summary>
    public List<LoanInfoItem> Siblings;

    /// <summary>
    /// Set in Init; RebuildLoanList depends on it.
    /// </summary>
    private LoanListPanel loanList; // A refrence to the loan list panel for rebuild methods

    // Number of loans the player currently holds
    private int LoanCount
    {
        get
        {
            return Player.Instance.bank.HeldLoans.Count;
        }
    }
    // Button sets up its hide and show functionality
    private void Awake()
    {
        ShowInfoButton.onClick.AddListener(
            () =>
            {
                UISound.Click();
                ToggleInformation();
            }
        );
    }

    /// <summary>
    /// Sets up the loan information by setting the info to Initial information
    /// Which is only UI right now, but could be useful a the time
    /// </summary>
    /// <param name="toShow"></param>
    /// <param name="loanList"></param>
    public void Init(Loan toShow, LoanListPanel loanList)
    {
        this.loanList = loanList;
        ToShow = toShow;
        LoanInformation.Init(toShow);
        // Every item starts collapsed.
        LoanInformation.SetActive(false);
        UpdateTitleLabel();
    }

    /* Either activates or deactivates the information panel depending on if it is set
     * active or not within the Heirarchy, makes sure to toggle any active sibling information
     * panels off as well
     * 
     * It also checks if we should have a teachable moment should we be purchasing our second loan
     */
    private void ToggleInformation()
    {
        if (LoanInformation.gameObject.activeSelf)
        {
            HideInformation();
        }
        else
        {
            // Fires when exactly two loans are held and the tutorial has not been seen, before the
            // details open.
            if (LoanCount == 2 && !TutorialManager.HasSeen("Teachable_MaxLoans"))
            {
                TeachableMoment tm = new TeachableMoment("Teachable_MaxLoans");
                tm.Show();
            }
            LoanInformation.SetActive(true);
            // Siblings never contains this item, so hiding them leaves just this one open.
            HideSiblings();
        }
    }

    /* Runs through the information item Siblings (fed in from the LoanListPanel class)
     * and hides the information panel associated with each, so that there is only
     * one open at a time.
     */ 
    private void HideSiblings()
    {
        foreach (LoanInfoItem item in Siblings)
        {
            item.HideInformation();
        }
    }

    // Hides the information in the information panel
    public void HideInformation()
    {
        LoanInformation.SetActive(false);
    }

    /*
     * Method here is to update the header label elements for each loan item, showing
     * either the proposal terms or the current value and weekly payment of a held loan
     */
    public void UpdateTitleLabel()
    {
        // A loan that is neither a proposal nor active keeps whatever text the labels already had.
        if (ToShow.IsProposal)
        {
            // "#,0.##" drops trailing zeros, e.g. 1500 shows "$1,500" and 1500.5 shows "$1,500.5".
            HeaderLabel.text = string.Format("${0:#,0.##}", ToShow.InitialValue);
            SubHeaderLabel.text = string.Format("Repay ${0:#,0.##} over {1} weeks", ToShow.CurrentValue, ToShow.Term);
        }
        else if (ToShow.Active)
        {
            HeaderLabel.text = string.Format("${0:#,0.##}", ToShow.CurrentValue);
            SubHeaderLabel.text = string.Format("Weekly Payment: ${0:#,0.##}", ToShow.MinPayment);
        }
    }
    // Refreshes the list the item is stored in
    public void RebuildLoanList()
    {
        loanList.RefreshDisplay();
    }
}
