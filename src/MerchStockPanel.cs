/*
 * Builds one merch row per available merch type under this flyout and acts as their container, so
 * at most one row's detail panel is open at a time. Rows are created once in Awake and rebound by
 * index on each enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MerchStockPanel : FlyoutPanel, IMerchTypePanelContainer
{
    // Dialoque
    public const string merch_stockPanel_returnDialogue = "merch_stockPanel_returnDialogue";

    // Data
    Merch Data { get { return Player.Instance.merch; } }

    // Inspector
    public MerchTypePanel typePanelPrefab;
    public Button BackButton;
    public Dictionary<string, string> DialogueDictionary;

    // Memory
    private List<MerchTypePanel> panels = new List<MerchTypePanel>();

    void Awake()
    {
        SetupButtons();
    }

    void SetupButtons()
    {
        for (int i = 0; i < Data.AvailableMerch.Count; i++)
        {
            MerchTypePanel panel = Instantiate(typePanelPrefab);
            // World position is kept when parenting, so the scale is reset to one afterwards.
            panel.transform.SetParent(transform, true);
            panel.transform.localScale = Vector3.one;
            // Header clicks on the row go back to ToggleOpenDetailPanel on this container.
            panel.ParentPanel = this;
            panel.MerchType = Data.AvailableMerch[i];
            panels.Add(panel);
        }

        BackButton.onClick.AddListener(flyoutBase.BackButtonClicked);
    }

    /// <summary>
    /// Reopening the flyout gives the rows the current game's merch, collapses them and refreshes their headers.
    /// </summary>
    void OnEnable()
    {
        // Rows map to AvailableMerch by index, so the list needs at least as many entries as rows
        // made in Awake.
        for (int i = 0; i < panels.Count; i++)
        {
            // Setting the merch type also refreshes the header.
            panels[i].MerchType = Data.AvailableMerch[i];
            panels[i].DetailPanelOpen = false;
        }
    }

    /// <summary>
    /// Clicking an open row closes it; clicking a closed row opens it and closes every other row.
    /// </summary>
    public void ToggleOpenDetailPanel(MerchTypePanel toggledPanel)
    {
        if (toggledPanel.DetailPanelOpen)
            toggledPanel.DetailPanelOpen = false;
        else
        {
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].DetailPanelOpen = panels[i] == toggledPanel;
            }
        }
    }

    // * Flyout Settings *

    public override void DoDialogue()
    {
        // The band name, or a fallback, fills the placeholder in the localized text.
        flyoutBase.DialogueText.text = string.Format(Localization.Get(merch_stockPanel_returnDialogue), Player.Instance.GetBandNameWithDefaultName("your artist's"));
    }
}
