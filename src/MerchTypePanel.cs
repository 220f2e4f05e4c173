/*
 * Defines a merch row made of a header and a detail panel. The row's MerchType setter passes the
 * type to the header, which rebinds its button and redraws its labels. The header's info text
 * comes from the detail panel's GetInfoString, which subclasses override. A header click asks the
 * row's container to toggle the detail panel, whose open state is its GameObject's active flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchTypeDetailPanel : MonoBehaviour
{
    public MerchTypePanel parentPanel;

    /// <summary>
    /// Detail panels do not store a type; they always read it from their row.
    /// </summary>
    protected MerchType MerchType { get { return parentPanel.MerchType; } }

    public bool Open
    {
        get
        {
            // Uses activeSelf, so a panel reports open from its own flag even while a parent is
            // inactive.
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public virtual string GetInfoString()
    {
        return string.Empty;
    }
}

public class MerchTypeHeader : MonoBehaviour
{
    public MerchTypePanel parentPanel;
    public Button button;
    public Text TypeLabel;
    public Text InfoLabel;

    private MerchType merchType;

    public MerchType MerchType
    {
        get
        {
            return merchType;
        }
        set
        {
            merchType = value;
            // Replaces the listener on each assignment, so a row given new merch toggles once per click.
            button.onClick.RemoveAllListeners();
            // The row is resolved at click time through parentPanel.
            button.onClick.AddListener(delegate { parentPanel.OnHeaderButton(); });
            // Needs parentPanel.detailPanel assigned before the first assignment, because the info
            // text comes from it.
            RefreshLabels();
        }
    }

    public virtual void RefreshLabels()
    {
        TypeLabel.text = MerchType.name;
        InfoLabel.text = string.Format(parentPanel.detailPanel.GetInfoString());
    }
}

public class MerchTypePanel : MonoBehaviour
{
    /// <summary>
    /// Assigned by the container after instantiation; OnHeaderButton needs it.
    /// </summary>
    public IMerchTypePanelContainer ParentPanel { get; set; }
    public MerchTypeDetailPanel detailPanel;

    public MerchTypeHeader header;

    private MerchType merchType;

    public bool DetailPanelOpen
    {
        get
        {
            return detailPanel.Open;
        }
        set
        {
            detailPanel.Open = value;
        }
    }

    public MerchType MerchType
    {
        get
        {
            return merchType;
        }
        set
        {
            merchType = value;
            // Keeps the header's copy of the type in step with the row's.
            header.MerchType = value;
        }
    }
    
    public void OnHeaderButton()
    {
        UISound.Click();
        ParentPanel.ToggleOpenDetailPanel(this);
    }

    public void RefreshHeader()
    {
        header.RefreshLabels();
    }
}
