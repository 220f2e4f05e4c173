/*
 * Lets the player choose an order quantity for one merch type and buy it. Every change to Quantity
 * is clamped and redraws the quantity, total cost and discount labels. Confirming asks the merch
 * type to buy, refreshes the row header and sets the quantity back to zero. The header shows how
 * many units are held.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchPurchaseDetailPanel : MerchTypeDetailPanel
{
    const int maxQuantity = 99999;

    public Button confirmButton;
    public Button backButton;

    public Text quantityLabel;
    public Text costLabel;
    public Text discountLabel;

    int quantity;

    public int Quantity
    {
        get { return quantity; }
        set
        {
            // For example, 99990 plus 100 becomes 99999, and any negative result becomes 0.
            int clampVal = Mathf.Clamp(value, 0, maxQuantity);
            quantity = clampVal;
            RefreshLabels();
        }
    }
    /// <summary>
    /// Total is the order-size unit cost times the count; if UnitCostForOrderSize(100) returned
    /// 2.50, 100 units would cost 250.00.
    /// </summary>
    float Cost { get { return MerchType.UnitCostForOrderSize(Quantity) * Quantity; } }

    public override string GetInfoString()
    {
        return MerchType.heldQuantity.ToString("#,0");
    }

    void Awake()
    {
        RegisterButtons();
    }

    void RegisterButtons()
    {
        confirmButton.onClick.AddListener(delegate { PurchaseButton(); });
        backButton.onClick.AddListener(delegate { ExitButton(); });
    }

    void Start()
    {
        ResetValues();
    }

    void PurchaseButton()
    {
        UISound.Click();
        MerchType.TryPurchaseUnits(Quantity);
        parentPanel.RefreshHeader();
        // The quantity returns to zero whether or not the purchase went through.
        ResetValues();
    }

    void ExitButton()
    {
        UISound.Click();
        Open = false;
    }

    void ResetValues()
    {
        Quantity = 0;
    }

    void RefreshLabels()
    {
        quantityLabel.text = Quantity.ToString("#,0");
        costLabel.text = string.Format("${0:#,0.00}", Cost);
        // The discount is a fraction; 0.125 shows as "12.5%".
        discountLabel.text = string.Format("{0:0.#}%", MerchType.DiscountForOrderSize(Quantity) * 100);
    }
}
