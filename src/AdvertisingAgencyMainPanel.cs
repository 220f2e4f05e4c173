/*
 * Drives the advertising agency's main flyout panel. Each time the panel is enabled, it binds the
 * flyout's first action button to push the advertising flyout's canvas onto the CanvasStack. When
 * asked for dialogue, it shows a localized intro line the first time and a return line after that.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AdvertisingAgencyMainPanel : FlyoutPanel
{
    public static string returnDialogue = "advertisingAgency_main_returnDialogue";
    public static string introDialogue = "advertisingAgency_main_introDialogue";

    public AdvertisingFlyout advertisingFlyout;
    public Button purchaseAdvertisingButton;

    /// <summary>
    /// Set by the first ChooseDialogue call; from then on the panel always shows the return
    /// dialogue.
    /// </summary>
    public bool visited;

    public Dictionary<string, string> DialogueText;

    public override bool HasTutorialContent
    {
        get { return true; }
    }

    // Key the panel's tutorial information from the name of the panel.
    public override string TutorialKey
    {
        get { return gameObject.name; }
    }

    private void OnEnable()
    {
        RegisterButtons();
    }

    void RegisterButtons()
    {
        // This is rebound on every enable, so the shared action slot points at this panel's
        // handler whenever the panel is shown.
        flyoutBase.SetAction1("Purchase Advertising", () =>
        {
            PurchaseAdvertising();
        });
    }

    public void PurchaseAdvertising()
    {
        CanvasStack.Push(advertisingFlyout.GetComponent<Canvas>(), true);
    }

    public override void DoDialogue()
    {
        flyoutBase.DialogueText.text = ChooseDialogue();
    }

    string ChooseDialogue()
    {
        string key;
        if (visited)
        {
            key = returnDialogue;
        }
        else
        {
            visited = true;
            key = introDialogue;
        }

        return Localization.Get(key);
    }
}
