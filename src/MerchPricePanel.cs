using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Builds one collapsible row per available merch type; at most one row's detail panel is open at a
/// time.
/// </summary>
public class MerchPricePanel : FlyoutPanel, IMerchTypePanelContainer
{
    // Dialogue
    public static string setPriceDialogue = "merch_set_markupDialogue";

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
            // Rows are made once in Awake, so merch that becomes available later gets no row until
            // the panel is rebuilt.
            MerchTypePanel panel = Instantiate(typePanelPrefab);
            panel.transform.SetParent(transform, true);
            panel.transform.localScale = Vector3.one;
            panel.ParentPanel = this;
            panel.MerchType = Data.AvailableMerch[i];
            panels.Add(panel);
        }

        BackButton.onClick.AddListener(flyoutBase.BackButtonClicked);
    }

    /// <summary>
    /// Each time the flyout opens, every row closes, takes the current game's merch and refreshes its header.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < panels.Count; i++)
        {
            // The row closes first, so the header that setting the merch type refreshes shows the stored price.
            panels[i].DetailPanelOpen = false;
            panels[i].MerchType = Data.AvailableMerch[i];
        }
    }

    /// <summary>
    /// A click on the open row closes it; a click on any other row opens that one and closes the
    /// rest.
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
        flyoutBase.DialogueText.text = string.Format(Localization.Get(setPriceDialogue), Player.Instance.GetBandNameWithDefaultName("artist's"));
    }
}
