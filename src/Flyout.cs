using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The canvas of a location: its art and character, a dialogue line, and a trail of FlyoutPanels
/// opened one over the other, the last one shown with its title and two action buttons.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class Flyout : MonoBehaviour
{
    public Text DialogueText;
    public Text TitleText;
    public Text LocationTitle;
    public Image Background;
    public Image CharacterPortrait;

    public Button Action1Button;
    public Text Action1Label;
    public Button Action2Button;
    public Text Action2Label;
    public Button BackButton;

    /// <summary>
    /// Opened when the flyout shows with no panel open.
    /// </summary>
    public FlyoutPanel FirstPanel;

    /// <summary>
    /// Offered to the tutorial button while the flyout is shown.
    /// </summary>
    public ITutorialInfo tutorialToShow;

    private ITutorialInfo offeredTutorial;
    private Stack<FlyoutPanel> panels = new Stack<FlyoutPanel>();
    private Location location;

    public Location Location
    {
        get { return location; }
        set
        {
            location = value;
            LocationTitle.text = value.title;
            Background.sprite = value.background;
            CharacterPortrait.sprite = value.characterProfile;
        }
    }

    void Awake()
    {
        BackButton.onClick.AddListener(BackButtonClicked);
    }

    /// <summary>
    /// Shows the panel left open, or the first one, again with its dialogue.
    /// </summary>
    void OnEnable()
    {
        if (panels.Count > 0)
        {
            ShowPanel(panels.Peek());
        }
        else if (FirstPanel != null)
        {
            OpenPanel(FirstPanel);
        }
    }

    void OnDisable()
    {
        if (offeredTutorial != null)
        {
            TutorialManager.Remove(offeredTutorial);
            offeredTutorial = null;
        }
    }

    public void SetAction1(string label, UnityAction action)
    {
        SetAction(Action1Button, Action1Label, label, action);
    }

    public void SetAction2(string label, UnityAction action)
    {
        SetAction(Action2Button, Action2Label, label, action);
    }

    /// <summary>
    /// A null action leaves the button showing its label with nothing to do on click.
    /// </summary>
    static void SetAction(Button button, Text text, string label, UnityAction action)
    {
        text.text = label;
        button.onClick.RemoveAllListeners();
        if (action != null)
        {
            button.onClick.AddListener(action);
        }
        button.gameObject.SetActive(true);
    }

    /// <summary>
    /// Opening a panel while the flyout is closed starts a new trail.
    /// </summary>
    public void OpenPanel(FlyoutPanel panel)
    {
        if (panels.Count > 0)
        {
            panels.Peek().SetActive(false);
            if (!gameObject.activeInHierarchy)
            {
                panels.Clear();
            }
        }

        panels.Push(panel);
        HideActions();
        ShowPanel(panel);
    }

    public void BackButtonClicked()
    {
        UISound.Click();
        ClosePanel();
    }

    /// <summary>
    /// Goes back to the panel opened before this one; from the first panel it closes the flyout.
    /// </summary>
    public void ClosePanel()
    {
        FlyoutPanel panel = panels.Peek();
        panel.OnExit();

        if (panels.Count > 1)
        {
            panels.Pop();
            panel.SetActive(false);
            HideActions();
            ShowPanel(panels.Peek());
        }
        else
        {
            CanvasStack.Pop();
        }
    }

    /// <summary>
    /// Before a panel shows; its OnEnable sets the actions it uses.
    /// </summary>
    void HideActions()
    {
        Action1Button.gameObject.SetActive(false);
        Action2Button.gameObject.SetActive(false);
    }

    void ShowPanel(FlyoutPanel panel)
    {
        panel.SetActive(true);
        TitleText.text = panel.Title;
        panel.DoDialogue();
        tutorialToShow = panel;
        OfferTutorial();
    }

    void OfferTutorial()
    {
        if (offeredTutorial != null)
        {
            TutorialManager.Remove(offeredTutorial);
            offeredTutorial = null;
        }
        if (gameObject.activeInHierarchy)
        {
            offeredTutorial = tutorialToShow;
            TutorialManager.Push(offeredTutorial);
        }
    }
}
