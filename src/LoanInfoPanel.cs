/*
 * Shows one loan and lets the player act on it: repay part of an active loan, or accept an offered
 * one. Init stores the loan, shows the sub-panel matching its state, picks the confirm delegate
 * and hooks the slider so the repay label follows it. After a confirm, the panel either refreshes
 * itself or asks Container to rebuild the loan list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoanInfoPanel : MonoBehaviour {

	public GameObject PayableLoanPanel;
	public GameObject OfferedLoanPanel;


	public Slider RepaySlider;
	public Text RepaySliderLabel;
	public Text OfferDetails;
	public Button ConfirmActionButton;

	public LoanInfoItem Container;

	System.Action ConfirmAction;

	Loan LoanToDisplay;

	private float ChosenRepayAmount{
		// Slider value scales the smaller of balance and cash, e.g. 0.5 with balance 1000 and cash
		// 400 gives 200.
		get{return RepaySlider.value * Mathf.Min (LoanToDisplay.CurrentValue, Player.Instance.bank.Cash);}
	}

	// Use this for initialization
	public void Init (Loan loan) {
		LoanToDisplay = loan;
		if (LoanToDisplay == null) {
			Debug.Log ("Missing Loan To Display", this);
		}
		AssignButtonFuncs ();
		PayableLoanPanel.SetActive (LoanToDisplay.Active);
		OfferedLoanPanel.SetActive (LoanToDisplay.IsProposal);

		RepaySlider.value = 0;
		RepaySlider.onValueChanged.AddListener(delegate(float sliderPassedIn) { RefreshPayText(); } );

		Refresh ();
	}

	public void SetActive( bool setvalue ) {
		this.gameObject.SetActive(setvalue);
	}

	void AssignButtonFuncs(){
		ConfirmActionButton.onClick.AddListener (delegate {
			UISound.Click();
			ConfirmAction.Invoke();}
		);

		if (LoanToDisplay.Active) {
			this.ConfirmAction = delegate{
				Player.Instance.bank.RepayLoan(LoanToDisplay, this.ChosenRepayAmount, true);
				// A loan still active after repaying stays on this panel; otherwise it was paid
				// off, so achievements are checked and the list is rebuilt.
				if (LoanToDisplay.Active)
				{
					Refresh();
				}
				else
				{
					Achievement achievement = Player.Instance.achievementHandler.CheckLoanAchievement(LoanToDisplay);
					if (achievement != null)
					{
						AchievementPanel.Instance.DisplayAchievement(achievement, null);
					}
					Container.RebuildLoanList();
				}};
		} else if (LoanToDisplay.IsProposal) {
			this.ConfirmAction = delegate{
				// An offer is only taken while held loans are below Bank.MaxHeldLoans.
				if (Player.Instance.bank.HeldLoans.Count >= Bank.MaxHeldLoans)
				{
					InformationPanel.Instance.Notice("You have reached the maximum number of loans. You must repay one of your current loans before taking another.", null);
				}
				else
				{
					Player.Instance.bank.TakeLoan(LoanToDisplay);
					Container.RebuildLoanList();
				}
			};
		}

	}
		
	public void Refresh() {
		OfferDetails.text = string.Format ("Weekly Payment: ${0:#,0.00}\nInterest Rate: {1:0.00%}", LoanToDisplay.MinPayment, Mathfx.RoundSignificant (LoanToDisplay.AnnualInterestRate, 2));
		// Resetting to zero means each refresh starts with no repay amount chosen.
		RepaySlider.value = 0;
		RefreshPayText ();
	}

	public void RefreshPayText() {
		Container.UpdateTitleLabel ();
		RepaySliderLabel.text = string.Format("${0:#,0.00}", this.ChosenRepayAmount);
	}

}
