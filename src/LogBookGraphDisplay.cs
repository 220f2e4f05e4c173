using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The labels around the log book graph: the y range, the week range, and a value label per
/// series placed at the height of its latest value.
/// </summary>
public class LogBookGraphDisplay : MonoBehaviour {

    public Graph graph;
    public Text MinLabel;
    public Text MaxLabel;
    public Text FirstWeekLabel;
    public Text LastWeekLabel;
    public Text CashValueLabel;
    public Text FansValueLabel;
    public Text DebtValueLabel;
    public Text NetworthValueLabel;

    public void SetColors(Color cash, Color debt, Color fans, Color networth) {
        CashValueLabel.color = cash;
        DebtValueLabel.color = debt;
        FansValueLabel.color = fans;
        NetworthValueLabel.color = networth;
    }

    /// <summary>
    /// Reads the bounds of the graph's last Redraw.
    /// </summary>
    public void UpdateMinMaxLabel() {
        MinLabel.text = string.Format("{0:#,0}", graph.MinY);
        MaxLabel.text = string.Format("{0:#,0}", graph.MaxY);
    }

    public void MoveCashLabel(int value, bool shown) {
        MoveLabel(CashValueLabel, value, Money(value), shown);
    }

    public void MoveFansLabel(int value, bool shown) {
        MoveLabel(FansValueLabel, value, string.Format("{0:#,0}", value), shown);
    }

    public void MoveDebtLabel(int value, bool shown) {
        MoveLabel(DebtValueLabel, value, Money(value), shown);
    }

    public void MoveNetworthLabel(int value, bool shown) {
        MoveLabel(NetworthValueLabel, value, Money(value), shown);
    }

    /// <summary>
    /// x is the log entry index, one per week, so index 0 is shown as week 1.
    /// </summary>
    public void MoveX() {
        FirstWeekLabel.text = string.Format("Week {0}", (int)graph.MinX + 1);
        LastWeekLabel.text = string.Format("Week {0}", (int)graph.MaxX + 1);
    }

    private static string Money(int value) {
        return string.Format((value < 0 ? "-" : string.Empty) + "${0:#,0}", Mathf.Abs((float)value));
    }

    /// <summary>
    /// Anchors the label vertically at the value's place between the graph's min and max.
    /// </summary>
    private void MoveLabel(Text label, int value, string text, bool shown) {
        label.gameObject.SetActive(shown);
        label.text = text;
        RectTransform rect = (RectTransform)label.transform;
        float y = Mathf.InverseLerp(graph.MinY, graph.MaxY, value);
        rect.anchorMin = new Vector2(rect.anchorMin.x, y);
        rect.anchorMax = new Vector2(rect.anchorMax.x, y);
    }
}
