using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// Script for manipluating the loan list
public abstract class LoanListPanel : FlyoutPanel
{
    public GameObject LoanListParent; // UI parent for the list to nest into
    public LoanInfoItem LoanInfoPrefab; // Prefab representing a 'loan' information panel
    public Button ExitButton; // Button to leave the panel
    public Text EmptyListLabel; // Label shown when there are no loans to list

    /// <summary>
    /// Null before the first build and after the items are destroyed.
    /// </summary>
    private List<LoanInfoItem> CreatedElements; // List of Loan UI's that are currently being displayed, destroyed when we leave the panel

    // Properties for what to display and what text to show when the list is empty
    protected abstract IList<Loan> Loans { get; }
    protected abstract string EmptyListString { get; }


    public void RefreshDisplay()
    {
        // Old items are destroyed first, so a refresh never doubles the list.
        DestroyCreatedElements(); //calls the destroy method

        if (Loans.Count != 0) //Check if loans is not empty
        {
            MakeLoanList(); //Makes the loan list for each loan
            EmptyListLabel.gameObject.SetActive(false);
        }
        else
        {
            EmptyListLabel.text = EmptyListString;
            EmptyListLabel.gameObject.SetActive(true);
        }
        // Called last, so the dialogue sees the list as it now stands.
        DoDialogue();
    }

    private void Awake()
    {
        ExitButton.onClick.AddListener(() =>
        {
            ExitButtonAction();
        });
    }

    // Refresh the display
    private void OnEnable()
    {
        RefreshDisplay();
    }

    // Generates the loan panel prefab for display
    private void MakeLoanList()
    {
        CreatedElements = new List<LoanInfoItem>();
        
        // For each loan in the Loans list, load the prefab and set up the UI
        foreach (Loan loan in Loans)
        {
            LoanInfoItem newItem = Instantiate(LoanInfoPrefab);
            // false keeps the prefab's local layout under the list parent.
            newItem.transform.SetParent(LoanListParent.transform, false);
            LoanInfoItem item = newItem.GetComponent<LoanInfoItem>();
            item.Init(loan, this);
            
            CreatedElements.Add(item);
        }
        // Iterates through each Element we have created in this list and establishes a reference
        // to all its siblings so it can alert them when it selects itself .....
        for (int i = 0; i < CreatedElements.Count; ++i)
        {
            // Links are made only after every item exists, so each item gets the other n - 1; e.g.
            // 4 items give 3 siblings each.
            LoanInfoItem element = CreatedElements[i];
            element.Siblings = new List<LoanInfoItem>();
            for (int j = 0; j < CreatedElements.Count; ++j)
            {
                if (j != i)
                {
                    element.Siblings.Add(CreatedElements[j]);
                }
            }
            
        }

    }

    // Destroy the LoanELement panels when we leave the Screen
    void OnDisable()
    {
        DestroyCreatedElements();
    }

    // Destroys the created elements
    private void DestroyCreatedElements()
    {
        // Covers the first refresh and any repeat call after the items were already destroyed.
        if (CreatedElements == null)
            return;

        foreach (LoanInfoItem item in CreatedElements)
        {
            Destroy(item.gameObject);
        }

        // Reset so a later call does not destroy the same items again.
        CreatedElements = null;
    }

    // Does the checks required when user presses exit, does not hide itself because we may want
    // to use this panel as a top level for another panel or not even leave at all
    private void ExitButtonAction()
    {
        flyoutBase.BackButtonClicked();
    }
}
