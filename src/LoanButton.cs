using UnityEngine;
using UnityEngine.UI;

// All to do with the buttons at the bottom of the available loans panel
public class LoanButton : MonoBehaviour
{

    public int id;
    public Text label;

    private void Awake()
    {
        // Keeps the label current whenever the balance changes, not only on enable.
        Player.Instance.bank.MoneyChanged += (bank) => Refresh();
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        // id indexes AvailableLoans; a button past the end hides itself, e.g. id 2 when two loans
        // are available, and shows again once its loan is offered.
        if (id >= Player.Instance.bank.AvailableLoans.Count)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            // Two decimals with grouping, e.g. 1500 shows "$1,500.00".
            label.text = string.Format("${0:#,0.00}", Player.Instance.bank.AvailableLoans[id].InitialValue);
        }
    }
}
