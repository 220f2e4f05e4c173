using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map of every town, embedded by the screens that pick a town. Town buttons sit at their
/// towns' Coordinates, read as anchors within the map; clicking a province zooms into it.
/// </summary>
public class MapPanel : MonoBehaviour
{
    public delegate void TownClickCallback(Town town, TownButton button);

    public TownClickCallback townAction;
    public Action CancelHometownCallback;
    public bool isSelectingNewHometown;
    public bool ShowHypeMeter = true;
    public bool SuppressTutorial;
    public bool UseInternalBackToMapButton;

    public ProvinceZoom provinceZoom;
    public TownButton townButtonPrefab;
    public Transform townButtonParent;
    /// <summary>
    /// Each sits on a Button that zooms into its province.
    /// </summary>
    public ProvinceIdentifier[] provinces;
    public Button backButton;

    private List<TownButton> townButtons = new List<TownButton>();

    void Awake()
    {
        foreach (ProvinceIdentifier province in provinces)
        {
            ProvinceIdentifier p = province;
            province.GetComponent<Button>().onClick.AddListener(() => ZoomToProvince(p));
        }
        backButton.onClick.AddListener(BackButtonClicked);
        backButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Built in Start, so the owner's settings made after instantiating the map are in place.
    /// </summary>
    void Start()
    {
        foreach (Town town in Player.Instance.map.GameMap)
        {
            townButtons.Add(CreateTownButton(town, townButtonParent, town.Coordinates));
        }
    }

    /// <summary>
    /// Resetting the profile replaces the towns, so the buttons take the current ones on every
    /// showing.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < townButtons.Count; i++)
        {
            townButtons[i].Init(Player.Instance.map.GameMap[i], this);
        }
    }

    public TownButton CreateTownButton(Town town, Transform parent, Vector2 anchor)
    {
        TownButton button = Instantiate(townButtonPrefab);
        RectTransform rect = button.GetComponent<RectTransform>();
        rect.SetParent(parent, false);
        rect.anchorMin = rect.anchorMax = anchor;
        button.Init(town, this);
        return button;
    }

    public void TownClicked(Town town, TownButton button)
    {
        UISound.Click();
        if (townAction != null)
        {
            townAction(town, button);
        }
    }

    void ZoomToProvince(ProvinceIdentifier province)
    {
        UISound.Click();
        provinceZoom.Show(province, this);
        ShowInternalBackButton();
    }

    public void BackToMap()
    {
        provinceZoom.Hide();
        ShowInternalBackButton();
    }

    /// <summary>
    /// Shown while it has something to do: leave the zoom, or cancel choosing a new home town.
    /// </summary>
    public void ShowInternalBackButton()
    {
        backButton.gameObject.SetActive(UseInternalBackToMapButton
            && (provinceZoom.provincePanel.activeSelf || isSelectingNewHometown));
    }

    void BackButtonClicked()
    {
        UISound.Click();
        if (provinceZoom.provincePanel.activeSelf)
        {
            BackToMap();
        }
        else if (isSelectingNewHometown)
        {
            CancelHometownCallback();
            ShowInternalBackButton();
        }
    }

    public void UpdateTownButtonLabels()
    {
        townButtons.ForEach(b => b.UpdateLabelContents());
        provinceZoom.TownButtons.ForEach(b => b.UpdateLabelContents());
    }
}
