/*
 * Shows one BalanceChange as a row. Setting Data refreshes the background sprite and the labels,
 * and the row hides itself when Data is null or the change is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpensePanel : MonoBehaviour {
    private BalanceChange data;
    public BalanceChange Data {
        get {
            return data;
        }
        set {
            data = value;
            Refresh();
        }
    }

    public Sprite Expense;
    public Sprite Income;

    public Image BackgroundImage;
    public Text Reason;
    public Text Value;

    public void Refresh() {
        UpdateBackground();
        UpdateLabels();
    }
    
    private void UpdateBackground() {
        if (Data == null) return;
        
        // A taken loan uses the expense sprite whatever the sign of its change.
        if (Data.Change < 0 || Data.Cause == BalanceChange.ChangeCause.LoanTaken) {
            BackgroundImage.sprite = Expense;
        } else {
            BackgroundImage.sprite = Income;
        }
    }

    private void UpdateLabels() {
        if (Data == null) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            Reason.text = Data.Cause.Type;

            if (Data.Change > 0) {
                // Under an English culture, 1234.5 shows as +$1,234.50; the sign is written
                // separately because the amount goes through Mathf.Abs.
                Value.text = string.Format("+${0:#,0.00}", Mathf.Abs(Data.Change));
            } else if (Data.Change < 0) {
                Value.text = string.Format("-${0:#,0.00}", Mathf.Abs(Data.Change));
            } else {
                gameObject.SetActive(false);
            }
        }
    }
}
