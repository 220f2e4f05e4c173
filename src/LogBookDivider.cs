/*
 * Labels a log book divider with the week and month of a zero-based week number.
 */
using UnityEngine;
using UnityEngine.UI;


public class LogBookDivider : MonoBehaviour {

	public Text label;

	public void Init(int week)
	{
		// Four weeks per month: week 5 shows Week 2, Month 2.
		label.text = string.Format("Week {0}, Month {1}", week % 4 + 1, week/ 4 + 1);
	}
}
