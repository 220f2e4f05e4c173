/*
 * Button for one report period. Setting DateRange rewrites its title, and a tap hands its range,
 * transactions and Button to the nearest ReportPanel above it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportsRangeButton : MonoBehaviour {

    Vector2 dateRange;
    public Text ButtonTitleText;
    public List<Transaction> TransactionList;
	public Vector2 DateRange
    {
        get { 
			return dateRange;
		}
		set { 
			dateRange = value; 
			Refresh(); 
		}
	}

	void Refresh()
    {
		ButtonTitleText.text = string.Format("Week {0} - {1}", dateRange.x, dateRange.y);
	}

    public void ButtonTapped()
    {
        GetComponentInParent<ReportPanel>().ButtonTapped(DateRange, TransactionList, GetComponent<Button>() );
    }

}
