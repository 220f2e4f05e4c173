/*
 * Lets the player set a percentage markup on one merch type with a slider and preview the
 * resulting per-item price. OnEnable loads the stored markup into the slider, each slider change
 * recomputes NewCostValue and refreshes the row header, and OnDisable writes the slider value back
 * to the merch type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchMarkupDetailPanel : MerchTypeDetailPanel
{
    public Slider slider;
    public Text markupLabel;

    public float NewCostValue { get; set; }

    public override string GetInfoString()
    {
        if (gameObject.activeInHierarchy)
            return string.Format("${0:#,0.00}", NewCostValue);
        else
            return string.Format("${0:#,0.00}", MerchType.PlayerSetCost);
    }

    void Awake()
    {
        slider.onValueChanged.AddListener(OnSliderChange);
    }

    void OnEnable()
    {
        slider.value = MerchType.PercentMarkup;
        // Computed here as well because setting an unchanged slider value fires no change event;
        // e.g. PerItemCost 4.00 at 25% gives 4 + 0.25 × 4 = 5.00.
        NewCostValue = MerchType.PerItemCost + (slider.value / 100) * MerchType.PerItemCost;
        RefreshLabels();
    }

    void OnDisable()
    {
        // The markup is saved only here, so it is kept when this panel is deactivated.
        MerchType.PercentMarkup = slider.value;
    }

    void OnSliderChange(float value)
    {
        NewCostValue = MerchType.PerItemCost + (value / 100) * MerchType.PerItemCost;
        RefreshLabels();
    }

    void RefreshLabels()
    {
        markupLabel.text = slider.value.ToString("F0") + "%";
        parentPanel.RefreshHeader();
    }
}
