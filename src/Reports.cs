/*
 * Splits the transaction history into periods that end at each payroll transaction. Each entry
 * runs from the previous payroll's week, or 0 for the first, to this one's week. For example,
 * payrolls in weeks 4 and 8 give (0,4) and (4,8).
 */
using System.Collections.Generic;
using UnityEngine;

public class Reports {

    public List<Vector2> StartAndEndDates;

	public Reports () {
		
	} 

    public void GenerateNewReports() {
        StartAndEndDates = new List<Vector2>();

        int reportStartTime = 0;
        foreach (var transaction in Player.Instance.bank.TransactionHistory) {
            if (transaction.Change.Cause == BalanceChange.ChangeCause.Payroll) {
                StartAndEndDates.Add(new Vector2(reportStartTime, transaction.Week));
                reportStartTime = transaction.Week;
            }
        }
    }
    
}
