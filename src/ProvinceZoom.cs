using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The zoomed view of one province over the map. A town is placed at (Coordinates - offset) *
/// scale of its province's identifier. The tutorial sits on provincePanel, so it is offered
/// only while zoomed.
/// </summary>
public class ProvinceZoom : MonoBehaviour
{
    public GameObject provincePanel;
    public Image provinceImage;
    public Transform townButtonParent;
    public ProvinceZoomTutorial tutorial;

    private List<TownButton> townButtons = new List<TownButton>();

    public List<TownButton> TownButtons
    {
        get { return townButtons; }
    }

    public void Show(ProvinceIdentifier province, MapPanel map)
    {
        ClearTownButtons();
        provinceImage.sprite = province.sprite;
        foreach (Town town in Player.Instance.map.GetProvince(province.name))
        {
            townButtons.Add(map.CreateTownButton(town, townButtonParent, (town.Coordinates - province.offset) * province.scale));
        }

        tutorial.enabled = !map.SuppressTutorial;
        provincePanel.SetActive(true);
    }

    public void Hide()
    {
        ClearTownButtons();
        provincePanel.SetActive(false);
    }

    void ClearTownButtons()
    {
        townButtons.ForEach(b => Destroy(b.gameObject));
        townButtons.Clear();
    }
}
