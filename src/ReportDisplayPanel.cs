/*
 * Fills an income statement from a list of transactions. Each transaction's amount is added to a
 * bucket chosen by its cause, and each bucket is written to a label along with the expense,
 * revenue and profit totals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportDisplayPanel : MonoBehaviour {
    public Text LoanPaymentsLabel;
    public Text TravelCostsLabel;
    public Text MerchCostsLabel;
    public Text VenueCostsLabel;
    public Text GearCostLabel;
    public Text StudioCostLabel;
    public Text AdCostLabel;
    public Text BandPayrollLabel;
    public Text TotalExpensesLabel;

    public Text TicketSalesLabel;
    public Text MerchSalesLabel;
    public Text TotalRevenueLabel;

    public Text TotalProfitLabel;

    public void DisplayTransactions(List<Transaction> transactions)
    {
        float loanPayments = 0f;
        float travelCost = 0f;
        float merchCost = 0f;
        float venueCost = 0f;
        float gearCost = 0f;
        float songCost = 0f;
        float adCost = 0f;
        float payroll = 0f;
        float totalCosts = 0f;

        float ticketSale = 0f;
        float merchSale = 0f;
        float totalSales = 0f;

        
        // Amounts are added as absolute values, so the sign stored on a change doesn't matter.
        // MerchPurchase counts as a cost and MerchSales as revenue. Causes not listed here are
        // skipped, and an empty list leaves every figure at $0.
        foreach (Transaction t in transactions) {
            if (t.Change.Cause == BalanceChange.ChangeCause.LoanPayment) {
                loanPayments += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.Travel) {
                travelCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.MerchPurchase) {
                merchCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.VenueBooking) {
                venueCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.GearPurchase) {
                gearCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.SongRecording) {
                songCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.Advertising) {
                adCost += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.Payroll) {
                payroll += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.MerchSales) {
                merchSale += Mathf.Abs(t.Change.Change);
            } else if (t.Change.Cause == BalanceChange.ChangeCause.TicketSales) {
                ticketSale += Mathf.Abs(t.Change.Change);
            }
        }
        
        // Amounts use default float formatting for the current culture, with no thousands
        // separators or fixed decimals, so 1500.5 shows as $1500.5.
        LoanPaymentsLabel.text = string.Format("${0}", loanPayments);
        TravelCostsLabel.text = string.Format("${0}", travelCost);
        MerchCostsLabel.text = string.Format("${0}", merchCost);
        VenueCostsLabel.text = string.Format("${0}", venueCost);
        GearCostLabel.text = string.Format("${0}", gearCost);
        StudioCostLabel.text = string.Format("${0}", songCost);
        AdCostLabel.text = string.Format("${0}", adCost);
        BandPayrollLabel.text = string.Format("${0}", payroll);

        MerchSalesLabel.text = string.Format("${0}", merchSale);
        BandPayrollLabel.text = string.Format("${0}", payroll);

        TicketSalesLabel.text = string.Format("${0}", ticketSale);
        MerchSalesLabel.text = string.Format("${0}", merchSale);

        // Example: ticket sales 500, merch sales 120, travel 200 and payroll 300 give revenue 620,
        // expenses 500 and profit 120.
        totalCosts = loanPayments + travelCost + merchCost + venueCost + gearCost + songCost + adCost + payroll;
        totalSales = ticketSale + merchSale;
        TotalExpensesLabel.text = string.Format("${0}", totalCosts);
        TotalRevenueLabel.text = string.Format("${0}", totalSales);
        // Profit is cast to int, which cuts toward zero: 120.75 shows as $120 and -50.5 shows as
        // $-50.
        TotalProfitLabel.text = string.Format("${0}", ((int)(totalSales - totalCosts)).ToString());
    }

}
