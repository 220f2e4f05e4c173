/*
 * Owns the player's cash, held loans, loan offers and a rolling transaction history, and saves
 * them as profile data. Cash moves through TryAdjustBalance or ForceAdjustBalance, which set Cash
 * (raising MoneyChanged and saving) and record the change in history and payroll. On each calendar
 * tick every held loan pays its minimum instalment, and one that cannot be paid ends the game in
 * bankruptcy. Paid-off loans are then dropped, offers are regenerated from cash and recent cash
 * flow, and history older than 48 weeks is pruned.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

using UnityEngine;
using System.Linq;

public class Bank : MonoBehaviour, IProfileData
{
    #region Loan Types
    public const int MaxHeldLoans = 3;
    #endregion

   
	#region Money Types
    // this is the starting amount of cash for a new player
	public const float StartingCash = 1000f;
	#endregion
    #region Private Fields
    List<Transaction> transactionHistory = new List<Transaction>();
    List<Loan> heldLoans;
    List<Loan> availableLoans;
    Payroll payroll;
    
    float cash;

    /// <summary>
    /// Recomputed by UpdateLoans; offers whose repay value falls outside this range are discarded.
    /// </summary>
    float loanLowerBound;
    float loanUpperBound;
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// The lists and payroll are created before subscribing to the tick, so OnTimeAdvanced never
    /// sees null lists.
    /// </summary>
    private void Awake()
    {
        payroll = new Payroll(Calendar.Instance);
        availableLoans = new List<Loan>();
        heldLoans = new List<Loan>();
        Subscribe(Calendar.Instance);
        ProfileManager.AddProfileData(this);
    }
    #endregion

    public delegate void MoneyChangeEventHandler(Bank bank);
    public event MoneyChangeEventHandler MoneyChanged;
    
    #region Display Messages
    public static string notEnoughCashKey = "bank_notEnoughCash";
	public static string notEnoughCashKeyGetALoanKey = "bank_notEnoughCashGetALoan";


    /// <summary>
    /// Static, so it reads credit from Player.Instance.bank. Until the loan tutorial is marked seen
    /// it shows that tutorial; later it uses the loan-suggesting text only when credit is
    /// available, with amountNeeded as the format argument.
    /// </summary>
    public static void ShowInsufficientFundsMessage(float amountNeeded)
    {
        if (!TutorialManager.HasSeen("Teachable_GetALoan"))
        {
            TeachableMoment moment = new TeachableMoment("Teachable_GetALoan");
            moment.Show();
        }
        else
        {
            string notEnoughCashMessage = string.Format(Localization.Get(notEnoughCashKey), amountNeeded);
            string getALoanMessage = string.Format(Localization.Get(notEnoughCashKeyGetALoanKey), amountNeeded);
            InformationPanel.Instance.Notice(Player.Instance.bank.IsCreditAvailable ? getALoanMessage : notEnoughCashMessage, null);
        }
    }
    #endregion

    #region Public Properties
    public string SaveDataKey
    {
        get { return "Bank"; }
    }

    public IList<Loan> HeldLoans
    {
        get { return heldLoans.AsReadOnly(); }
    }

    public IList<Loan> AvailableLoans
    {
        get { return availableLoans.AsReadOnly(); }
    }

    public float BandsPayroll
    {
        get { return payroll.PayrollAmount; }
    }

    #endregion

    #region Private Properties
    private void DoMoneyChanged()
    {
        if (MoneyChanged != null)
        {
            MoneyChanged(this);
        }
    }

    #endregion

    public float Cash
    {
        get
        {
            return cash;
        }

        private set
        {
            // An unchanged value raises no event and causes no save; a real change fires
            // MoneyChanged after the field is updated, so handlers read the new amount.
            if (cash == value) return;

            ProfileManager.PushSaveBatch();
            cash = value;
            DoMoneyChanged();
            ProfileManager.Save();
            ProfileManager.PopSaveBatch();
        }
    }

    public float NetWorth 
    { 
        get 
        { 
            // Subtracts each held loan's remaining repay amount, interest included: 5000 cash and
            // 3000 still owed give 2000.
            float totalLoansRemaining = 0;

            foreach (Loan loan in heldLoans)
            {
                    totalLoansRemaining += loan.CurrentValue;
            }

            return Cash - totalLoansRemaining; 
        } 
    }

    public bool IsCreditAvailable
    {
        get { return (heldLoans.Count < MaxHeldLoans && availableLoans.Count > 0); }
    }

    public IList<Transaction> TransactionHistory
    {
        get { return transactionHistory ?? (transactionHistory = new List<Transaction>()); }
    }

    #region Public Methods
    public void ResetProfileData()
    {
        // Cash is set first, so UpdateLoans works from StartingCash and an empty history: 1000 ×
        // 0.1 = 100 is clamped up to 2000, giving offers between 2000 and 10000.
        Cash = StartingCash;

        availableLoans.Clear();
        heldLoans.Clear();
        transactionHistory.Clear();
        UpdateLoans();
    }
    #endregion

    #region Private Methods
    private void Subscribe(Calendar calendar)
    {
        calendar.Tick += OnTimeAdvanced;
    }

    private void UpdateLoans()
    {
        // A tenth of cash plus half the recent credit-affecting flow, clamped to 2000..20000;
        // 50000 cash and 8000 flow give 5000 + 4000 = 9000 and an upper bound of 45000.
        loanLowerBound = Mathf.Clamp(Cash * 0.1f + GetCreditAffectingRecentCashFlow() * 0.5f, 2000f, 20000f);
        loanUpperBound = 5 * loanLowerBound;

        ValidateAvailableLoans();
        // Out-of-range offers are removed first, then new ones are generated until three exist.
        while (availableLoans.Count < MaxHeldLoans)
        {
            CreateRandomAvailableLoan();
        }
    }

    private void ValidateAvailableLoans()
    {
        availableLoans.RemoveAll(x => x.CurrentValue < loanLowerBound || x.CurrentValue > loanUpperBound);
    }

    private void CreateRandomAvailableLoan()
    {
        float initialValue = Mathfx.RoundSignificant(UnityEngine.Random.Range(loanLowerBound, loanUpperBound), 2);
        // Integer Random.Range excludes its maximum, so terms run from 8 to 23 weeks; the float
        // rate range includes both ends.
        int termLength = UnityEngine.Random.Range(8, 24);
        float annualInterest = UnityEngine.Random.Range(0.04f, 0.20f);
        int weeksPerAnnumInterval = 52;

        // Simple interest prorated over the term: 10000 at 13% for 13 weeks gives 10000 × (1 +
        // 0.13 × 13 / 52) = 10325 before rounding, and that total becomes the loan's starting
        // CurrentValue.
        float finalCost = Mathfx.RoundSignificant(initialValue * (1f + annualInterest * termLength / weeksPerAnnumInterval), 3);
        
        Loan availableLoan = new Loan(initialValue, finalCost , termLength, annualInterest);
        availableLoan.IsProposal = true;
        availableLoans.Add(availableLoan);
        ProfileManager.Save();
    }

    private float GetCreditAffectingRecentCashFlow()
    {
        // Covers the five weeks before the current one, excluding the current week. Loan Taken is
        // the only cause filtered out, so borrowed money never raises later offers.
        return transactionHistory.Where(x => x.Week >= (Calendar.Instance.Week - 5) 
                                        && x.Week < Calendar.Instance.Week 
                                        && x.Change.Cause.AffectsCredit)
                                    .Select(x => x.Change.Change)
                                    .Sum();
    }
    #endregion

    public List<Transaction> TransactionHistoryRange(int startWeek, int maxWeek)
    {
        // startWeek is exclusive and maxWeek inclusive.
        var qry = from x in transactionHistory where (x.Week > startWeek && x.Week <= maxWeek) select x;

        return qry.ToList();
    }

    public void TakeLoan(Loan loan)
    {
        FinishLoanTransfer(loan);
    }

    /// <summary>
    /// Moves the offer to the held list and credits its principal; a positive change always
    /// succeeds, so the deposit cannot be refused.
    /// </summary>
    public void FinishLoanTransfer(Loan loan)
    {
        ProfileManager.PushSaveBatch();
        loan.Active = true;
        loan.IsProposal = false;
        heldLoans.Add(loan);
        availableLoans.Remove(loan);
        TryAdjustBalance(loan.InitialValue, BalanceChange.ChangeCause.LoanTaken);
        ProfileManager.Save();
        ProfileManager.PopSaveBatch();
    }

    public bool RepayLoan(Loan loan, float amount, bool autoRemoveInactiveLoan = true)
    {
        // Clamping stops overpayment: paying 500 on a loan with 300 left pays 300 and zeroes it,
        // which deactivates the loan. If cash cannot cover the amount, nothing changes and false
        // is returned.
        amount = Mathf.Clamp(amount, 0, loan.CurrentValue);
        ProfileManager.PushSaveBatch();
        bool success = TryAdjustBalance(-amount, BalanceChange.ChangeCause.LoanPayment);

        if (success)
        {
            loan.CurrentValue -= amount;

            // Removal waits when the caller passes false, as MinPayment does, so the list
            // OnTimeAdvanced is indexing does not shrink mid-loop.
            if (!loan.Active && autoRemoveInactiveLoan)
            {
                heldLoans.Remove(loan);
            }

            ProfileManager.Save();
        }
        ProfileManager.PopSaveBatch();

        return success;
    }

    private void MinPayment(Loan loan)
    {
        float pay = loan.MinPayment;

        bool success = RepayLoan(loan, pay, false);

        if (!success)
        {
            // When cash falls short the full instalment is still deducted, making cash negative,
            // while the loan's balance stays unchanged; the bankruptcy condition is then queued
            // for GameEnd.
            ForceAdjustBalance(new BalanceChange(-pay, BalanceChange.ChangeCause.LoanPayment));
            // game over. man.
            GameEnd.TriggerEndGameWithCondition(GameEndCondition.Bankruptcy);
        }
    }

    bool OnTimeAdvanced(Calendar calendar)
    {
        // Each loan pays before aging, so MinPayment divides by the weeks left before this tick;
        // loans paid off in the loop are swept afterwards.
        for (var i = 0; i < heldLoans.Count; i++)
        {
            var loan = heldLoans[i];
            MinPayment(loan);
            loan.Age += 1;
        }
        heldLoans.RemoveAll(x => !x.Active);
        UpdateLoans();
        RemoveAncientTransactionHistory();
        return false;
    }

    private void RemoveAncientTransactionHistory()
    {
        // Keeps the current week and the previous 48, which contains the five-week credit window.
        transactionHistory.RemoveAll(x => x.Week < (Calendar.Instance.Week - 48));
    }

    public bool TryAdjustBalance(float amount, BalanceChange.ChangeCause cause)
    {
        return TryAdjustBalance(new BalanceChange(amount, cause));
    }
    
    public bool TryAdjustBalance(float amount, BalanceChange.ChangeCause cause, string description)
    {
        return TryAdjustBalance(new BalanceChange(amount, cause, description));
    }

    /// <summary>
    /// A zero change moves no cash but is still recorded. Positive changes always succeed; negative
    /// ones succeed only when cash covers them, so -300 against 250 cash returns false and records
    /// nothing.
    /// </summary>
    public bool TryAdjustBalance(BalanceChange balanceChange)
    {
        if (balanceChange.Change > 0)
        {
            Cash += balanceChange.Change;
        }
        if (balanceChange.Change < 0)
        {
            if (Cash >= -balanceChange.Change)
            {
                Cash += balanceChange.Change;
            }
            else
            {
                return false;
            }
        }
        RecordBalanceChange(balanceChange);
        return true;

    }

    /// <summary>
    /// Only the net total is checked: +50 and -80 against 40 cash nets -30, leaves 10 and records
    /// both. If the net cannot be covered, none of the changes is recorded.
    /// </summary>
    public bool TryAdjustBalance(IList<BalanceChange> changes)
    {
        float netChange = 0f;
        for (int i = 0; i < changes.Count; i++)
        {
            netChange += changes[i].Change;
        }
        if (netChange > 0)
        {
            Cash += netChange;
        }
        if (netChange < 0)
        {
            if (Cash >= -netChange)
            {
                Cash += netChange;
            }
            else
            {
                return false;
            }
        }
        for (int i = 0; i < changes.Count; i++)
        {
            RecordBalanceChange(changes[i]);
        }
        return true;
    }

    /// <summary>
    /// Skips the cash check, so cash can go negative.
    /// </summary>
    public void ForceAdjustBalance(BalanceChange balanceChange)
    {
        Cash += balanceChange.Change;
        RecordBalanceChange(balanceChange);
    }

    public object CollectSaveData()
    {
        // The element order must match the indices ReadSaveData reads.
        return new object[]
        {
            cash,
            heldLoans.ConvertAll(x => x.ToJson()),
            availableLoans.ConvertAll(x => x.ToJson()),
            transactionHistory.ConvertAll(x => x.ToJson())
        };
    }

    public void ReadSaveData(object jsonObject)
    {
        var jsonData = jsonObject as IList;

        // Setting through the property raises MoneyChanged and saves before the lists below are
        // replaced.
        Cash = Json.Single(jsonData[0]);
        heldLoans.Clear();
        foreach (var loan in (jsonData[1] as IList))
        {
            heldLoans.Add(Loan.FromJson(loan));
        }
        availableLoans.Clear();
        foreach (var loan in (jsonData[2] as IList))
        {
            availableLoans.Add(Loan.FromJson(loan));
        }
        transactionHistory.Clear();
        foreach (var history in (jsonData[3] as IList))
        {
            transactionHistory.Add(Transaction.FromJson(history));
        }
    }

    void RecordBalanceChange(BalanceChange balanceChange)
    {
        // Payroll sees every recorded change, and the transaction is filed under the change's own
        // week.
        payroll.AdjustPayroll(balanceChange);
        transactionHistory.Add(new Transaction(balanceChange.Week, balanceChange));
    }
}
