/*
 * Keeps a label showing the calendar's week as a week within a month, refreshed on each week
 * change. A month is four weeks, so week 5 reads Week 2, Month 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class DateLabel : MonoBehaviour
{
    public Text label;

    void Awake()
    {
        Calendar.Instance.OnWeekChanged += UpdateLabel;
        UpdateLabel();
    }

    void OnDestroy()
    {
        Calendar.Instance.OnWeekChanged -= UpdateLabel;
    }

    void UpdateLabel()
    {
        int week = Calendar.Instance.Week;
        label.text = string.Format("Week {0}, Month {1}", (week % 4) + 1, week / 4 + 1);
    }    

}
