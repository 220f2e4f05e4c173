/*
 * Charges the band a monthly payroll and sets next month's amount from the income earned this
 * month. AdjustPayroll adds up balance changes whose cause counts toward payroll. At each
 * start-of-month tick, the current amount is withdrawn, the next amount is computed and announced,
 * and the monthly total is cleared. If the bank cannot cover the payment, it is forced through and
 * the game ends. A new profile starts at a fixed first payroll of 500.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Payroll : IProfileData {
    private const float payrollEnabledNetThreshold = -1f;
    private const float minApplicableBalanceChange = 200f;
    private const float maxMonthToMonthRatio = 2f;
    private const float minMonthToMonthRatio = 0.7f;
    private const float firstMonthPayroll = 500f;

    private const string BAND_UPDATE_PAY = "bandUpdatedPay";

    private float totalApplicableBalanceChange;
    private float thisMonthApplicableBalanceChange;

    private bool payrollEnabled;

    private float payrollAmount;

    public Payroll(Calendar cal) {
        cal.Tick += OnTimeAdvanced;
        ProfileManager.AddProfileData(this);
    }

    public string SaveDataKey {
        get { return "Payroll"; }
    }

    public float PayrollAmount {
        get { return payrollAmount; }
    }

    public void AdjustPayroll(BalanceChange balanceChange) {
        if (AffectsPayroll(balanceChange.Cause)) {
            totalApplicableBalanceChange += balanceChange.Change;
            thisMonthApplicableBalanceChange += balanceChange.Change;
        }
    }

    private bool AffectsPayroll(BalanceChange.ChangeCause cause) {
        return cause.AffectsPayroll;
    }

    private bool OnTimeAdvanced(Calendar calendar) {
        bool noticeShown = false;
        if (!calendar.IsStartOfMonth) {
            return false;
        }

        {
            // The charge is dated to the week before the month starts.
            int previousWeek = Calendar.Instance.Week - 1;
            var change = new BalanceChange(-payrollAmount, BalanceChange.ChangeCause.Payroll, null,
                previousWeek);
            if (! Player.Instance.bank.TryAdjustBalance(change))
            {
                // The forced charge still lands in the balance before the game ends. Returning
                // here skips computing a new payroll.
                Player.Instance.bank.ForceAdjustBalance(change);
                GameEnd.TriggerEndGameWithCondition(GameEndCondition.BandUnpaid);
                return false;
            }
        }

        // The amount just paid is the base for the clamp in CalcNextPayroll.
        float nextMonthPayroll = CalcNextPayroll(payrollAmount);
        noticeShown = ShowPayrollMessage(payrollAmount, nextMonthPayroll);
        Debug.Log("boop");
        payrollAmount = nextMonthPayroll;
        // Only the monthly total resets; totalApplicableBalanceChange keeps adding up across
        // months.
        thisMonthApplicableBalanceChange = 0f;
        return noticeShown;
    }

    private bool ShowPayrollMessage(float thisMonthPayroll, float nextMonthPayroll) {
        Player.Instance.reports.GenerateNewReports();
        InformationPanel.Instance.Notice(string.Format(Localization.Get(BAND_UPDATE_PAY), thisMonthPayroll.ToString("#,0"),
            nextMonthPayroll.ToString("#,0")), Calendar.ContinueAdvanceTime);
        return true;
    }

    private bool ShowFirstPayrollWarning(float nextMonthPayroll) {
        InformationPanel.Instance.Notice(
            Player.Instance.GetBandNameWithDefaultName("Your artists")
            + " have been working hard and need to be paid! Carve $"
            + nextMonthPayroll.ToString("#,0") + " out of your budget for them at the start of next month."
            , Calendar.ContinueAdvanceTime);
        return true;
    }

    private float CalcPayRoll() {
        // Months with less than 200 of applicable change count as 200. For example, 10,000 with a
        // multiplier of 0.7 gives 7,000. Log10 of that is about 3.85, and the ceiling of half of
        // it is 2, so 2 is passed as the digit count.
        float inflatedPayroll = Mathf.Max(minApplicableBalanceChange, thisMonthApplicableBalanceChange) * PayrollMultiplier;
        float roundedPayroll = Mathfx.RoundSignificant(inflatedPayroll, Mathf.CeilToInt(Mathf.Log10(inflatedPayroll)/2f));
        return roundedPayroll;
    }

    private float CalcFirstPayroll() {
        return firstMonthPayroll;
    }

    private float CalcNextPayroll(float prevPayroll) {
        // Keeps the change between 70% and 200% of the last payroll. For example, after paying
        // 500, next month falls in 350 to 1,000, whatever was earned.
        return Mathf.Clamp(CalcPayRoll(), prevPayroll * minMonthToMonthRatio, prevPayroll * maxMonthToMonthRatio);
    }

    private float PayrollMultiplier {
        get {
            float min = 0.4f;
            float range = 0.3f;
            float minCity = 1000f;
            float maxCity = 1000000f;
            // Interpolates on a log scale, from 0.4 at a population of 1,000 or less to 0.7 at
            // 1,000,000 or more. For example, 31,623 people gives a ratio of 0.5 and a multiplier
            // of 0.55.
            float multiplier = min + range*Mathf.Clamp01(Mathf.Log(Player.Instance.map.HomeTown.Population/minCity)/Mathf.Log(maxCity/minCity));
            return multiplier;
        }
    }

    public object CollectSaveData() {
        // The array order must match the indices read in ReadSaveData.
        return new object[] {payrollEnabled, totalApplicableBalanceChange, thisMonthApplicableBalanceChange, payrollAmount};
    }

    public void ReadSaveData(object jsonObj) {
        IList<object> data = jsonObj as IList<object>;
        payrollEnabled = (bool) data[0];
        totalApplicableBalanceChange = MiniJSON.Json.Single(data[1]);
        thisMonthApplicableBalanceChange = MiniJSON.Json.Single(data[2]);
        payrollAmount = MiniJSON.Json.Single(data[3]);
    }

    public void ResetProfileData() {
        totalApplicableBalanceChange = 0;
        thisMonthApplicableBalanceChange = 0;
        payrollEnabled = true;
        payrollAmount = CalcFirstPayroll();
    }
}
