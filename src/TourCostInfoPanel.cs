/*
 * Displays a tour's cost breakdown, and each frame slides its own height toward the collapsed or
 * expanded value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TourCostInfoPanel : MonoBehaviour
{
    public float seekSpeed = 200;
    public float expandedHeight;
    public float collapsedHeight;
    public bool expanded;

    public Text TotalCostLabel;
    public Text VenueCostLabel;
    public Text TravelCostLabel;
    public Text TravelGrantLabel;
    public Text TravelGrantTitle;

    public void UpdateLabels(Tour tour)
    {
        TotalCostLabel.text = string.Format("${0:#,0.00}", tour.TotalTourCosts);
        VenueCostLabel.text = string.Format("${0:#,0.00}", tour.VenueCosts);
        TravelCostLabel.text = string.Format("${0:#,0.00}", tour.TravelCostsNotIncludingSubsidies);

        var grant = tour.TravelSubsidies;
        // The grant row shows only for a positive subsidy and is written as a deduction.
        TravelGrantLabel.enabled = grant > 0;
        TravelGrantTitle.enabled = grant > 0;
        TravelGrantLabel.text = string.Format("-${0:#,0.00}", grant);
    }

    void Update()
    {
        float desiredHeight = expanded ? expandedHeight : collapsedHeight;
        RectTransform rt = GetComponent<RectTransform>();
        // Height moves by at most seekSpeed per second; at 200, going from 100 to 300 takes one
        // second.
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, Mathf.MoveTowards(rt.sizeDelta.y, desiredHeight, seekSpeed * Time.deltaTime));
    }
}
