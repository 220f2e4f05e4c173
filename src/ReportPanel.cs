/*
 * Lists financial report periods as buttons, newest first, and shows the selected period's totals
 * in the ReportDisplayPanel. The buttons are built on each enable from the player's report date
 * ranges, each holding its own transactions, and destroyed on disable. Tapping one goes through
 * ReportsRangeButton back to ButtonTapped, which highlights it and fills the display.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ReportPanel : MonoBehaviour {

    public ScrollRect scrollRect;
    public ReportDisplayPanel reportDisplayPanel;
    public GameObject ReportButtonPrefab;
    public List<GameObject> buttons;
    public Sprite NormalImage;
    public Sprite HighlightedImage;

    public GameObject NoReportsText;

    void OnEnable()
    {
        CreateData();
    }

    void OnDisable()
    {
        DestroyData();
    }

    void DestroyData()
    {
        foreach (GameObject button in buttons) {
            Destroy(button);
        }
    }

    void SetAllButtonsUnhighlighted()
    {
        foreach (GameObject button in buttons) {
            button.GetComponent<Button>().image.sprite = NormalImage;
        }
    }

    void SetButtonHighlighted(Button button)
    {
        // Every button goes back to the normal sprite first, so only the tapped one stays
        // highlighted.
        SetAllButtonsUnhighlighted();
        button.image.sprite = HighlightedImage;
    }

    void CreateData()
    {
        // Without date ranges nothing is built, and the buttons list and text visibility stay as
        // they were.
        if (Player.Instance.reports.StartAndEndDates == null) {
            return;
        }
        buttons = new List<GameObject>();
        // A copy is reversed so the player's stored list keeps its order.
        List<Vector2> newestFirst = new List<Vector2>(Player.Instance.reports.StartAndEndDates);
        if (newestFirst.Count > 0) {
            newestFirst.Reverse();
        }
        // Each range's x and y are read as whole start and end weeks for the transaction lookup,
        // which leaves out the start week: that week closed the range before, except week 0.
        foreach (Vector2 range in newestFirst) {
            List<Transaction> transactions = Player.Instance.bank.TransactionHistoryRange(range.x == 0 ? -1 : (int)range.x, (int)range.y);
            buttons.Add(AddReportRangeButton(transactions, range));
        }
        
        // A value of 1 is the top of the scroll view, so the newest period is in view.
        scrollRect.verticalNormalizedPosition = 1f;
        if (buttons.Count > 0) {
            // Selecting the first button fills the display with the newest period straight away.
            buttons[0].GetComponent<ReportsRangeButton>().ButtonTapped();
            NoReportsText.SetActive(false);
            reportDisplayPanel.gameObject.SetActive(true);
        } else {
            reportDisplayPanel.gameObject.SetActive(false);
            NoReportsText.SetActive(true);
        }
        
    }

	public void ButtonTapped(Vector2 dateRange, List<Transaction> TransactionsList, Button button)
    {
        SetButtonHighlighted(button);
        reportDisplayPanel.DisplayTransactions(TransactionsList);
    }

    GameObject AddReportRangeButton(List<Transaction> transactions, Vector2 range)
    {
        GameObject spawnedObject = Instantiate(ReportButtonPrefab);
        RectTransform rectTrans = spawnedObject.GetComponent<RectTransform>();
        // The button is parented under this panel, so its GetComponentInParent call finds this
        // ReportPanel.
        rectTrans.SetParent(transform, true);
        rectTrans.localScale = Vector3.one;
        ReportsRangeButton rangeButton = spawnedObject.GetComponent<ReportsRangeButton>();
        rangeButton.TransactionList = transactions;
        rangeButton.DateRange = range;
        return spawnedObject;
    }
}
