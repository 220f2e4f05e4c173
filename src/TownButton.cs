using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A town on the map: its name, fans and hype meter. A click goes to the map's town action.
/// </summary>
public class TownButton : MonoBehaviour
{
    public Button button;
    public Text nameLabel;
    public Text fansLabel;
    public ImageMeter hypeMeter;

    private Town town;
    private MapPanel map;

    void Awake()
    {
        button.onClick.AddListener(() => map.TownClicked(town, this));
    }

    public void Init(Town town, MapPanel map)
    {
        this.town = town;
        this.map = map;
        UpdateLabelContents();
    }

    public void UpdateLabelContents()
    {
        nameLabel.text = town.Name;
        fansLabel.text = town.Fans.ToString();
        hypeMeter.gameObject.SetActive(map.ShowHypeMeter);
        if (map.ShowHypeMeter)
        {
            town.SetupHypeMeter(hypeMeter);
        }
    }
}
