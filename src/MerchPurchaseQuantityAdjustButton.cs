/*
 * Adds QuantityChange, which may be negative, to the linked purchase panel's quantity, which
 * clamps it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchPurchaseQuantityAdjustButton : MonoBehaviour
{
    public int QuantityChange;
    public MerchPurchaseDetailPanel detailPanel;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(DoAdjustment);
    }

    public void DoAdjustment()
    {
        UISound.Click();
        detailPanel.Quantity += QuantityChange;
    }
}
