/*
 * Rebuilds a scrolling log of the bank's transactions each time it is enabled and destroys the
 * rows when it is disabled. Transactions are walked in reverse order, with a week divider before
 * each drop in week, and consecutive entries with the same cause are merged into one row when that
 * cause allows condensing.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;



public class TransactionHistoryPanel : MonoBehaviour
{
    public GameObject ExpensePanelPrefab;
    public GameObject DividerPrefab;
    public ScrollRect scrollRect;


    void OnEnable()
    {
        CreateData();
    }

    void OnDisable()
    {
        DestroyData();
    }

    void CreateData()
    {
        List<Transaction> list = new List<Transaction>(Player.Instance.bank.TransactionHistory);
        list.Reverse();


        ExpensePanel previousPanel = null;
        // Starting at int.MaxValue makes the first transaction always open a divider.
        int currentWeek = int.MaxValue;
       
        foreach (Transaction transaction in list)
        {
            if(transaction.Week < currentWeek)
            {
                AddDivider(transaction);
                currentWeek = transaction.Week;
                // Clearing the previous row stops a merge from reaching across a week divider.
                previousPanel = null;
            }

            // A zero change gets no row, but it can still open a divider above it.
            if (Mathf.Abs(transaction.Change.Change) > 0.0f)
            {
                if (previousPanel != null && 
                    previousPanel.Data.Cause == transaction.Change.Cause && 
                    previousPanel.Data.Cause.CondenseLogs)
                {
                    // Example: changes of -50 and then -30 for the same condensable cause become a
                    // single row showing -80.
                    previousPanel.Data = new BalanceChange(transaction.Change.Change + previousPanel.Data.Change,
                                                          transaction.Change.Cause);
                }
                else
                {
                    previousPanel = AddInfoPanel(transaction);
                }

            }
        }

        // A value of 1 scrolls to the top, where the first row sits.
        scrollRect.verticalNormalizedPosition = 1.0f;
    }

    void DestroyData()
    {
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    void AddDivider(Transaction transaction)
    {
        //add the row
        GameObject row = Instantiate(DividerPrefab);
        RectTransform rt = row.GetComponent<RectTransform>();
        // World position is kept when reparenting, and the scale is then reset to one so the row
        // is not shrunk or grown by the parent's scale.
        rt.SetParent(transform, true);
        rt.localScale = Vector3.one;

        LogBookDivider div = row.GetComponent<LogBookDivider>();
        div.Init(transaction.Week);
    }

    ExpensePanel AddInfoPanel(Transaction transaction)
    {
        //add the row
        GameObject row = Instantiate(ExpensePanelPrefab);
        RectTransform rt = row.GetComponent<RectTransform>();
        rt.SetParent(transform, true);
        rt.localScale = Vector3.one;


        ExpensePanel epanel = row.GetComponent<ExpensePanel>();
        epanel.Data = transaction.Change;

        return epanel;
    }

}
