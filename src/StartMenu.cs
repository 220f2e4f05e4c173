/*
 * Title menu that starts a new game, continues a saved one or opens the credits, all through
 * CanvasStack. Awake loads any existing profile so Continue can check the home town. Starting a
 * game either way pops this menu before showing the next canvas.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class StartMenu : MonoBehaviour
{
    public Button NewGame;
    public Button ContinueGame;
    public Button CreditsButton;

    public Canvas MainScreen;
    public Canvas TopBar;
    public HomeTownSelectionPanel homeTownSelectionPanel;
    public Canvas creditsScreen;

    public void Show()
    {
        CanvasStack.Push(GetComponent<Canvas>(), true);
    }

    void Awake()
    {
        RegisterButtons();
        
        if (ProfileManager.ProfileExists) {
            ProfileManager.Load();
        }
    }

    void OnEnable()
    {
        ContinueGame.gameObject.SetActive(ProfileManager.ProfileExists);
    }

    void RegisterButtons()
    {
        NewGame.onClick.AddListener(NewGameAction);
        ContinueGame.onClick.AddListener(ContinueGameAction);
        CreditsButton.onClick.AddListener(CreditsButtonAction);
    }

    void NewGameAction()
    {
        UISound.Click();

        if (ProfileManager.ProfileExists) {
            // Overwriting a save needs confirmation. Cancelling does nothing and leaves the menu
            // up.
            ConfirmationPanel.Instance.Notice("Are you sure you want to start a new game?\nThis will remove your previous save.", () => {
                ProfileManager.ResetProfileData();
                ProfileManager.Save();
                ShowHomeTownSelection();
            }, () => { });
        } else {
            // With no save, the data is reset and cleared without asking.
            ProfileManager.ResetProfileData();
            ProfileManager.Clear();
            ShowHomeTownSelection();
        }
    }

    void ShowHomeTownSelection()
    {
        // This menu is popped first, so the home town panel opens in its place.
        CanvasStack.Pop();
        homeTownSelectionPanel.Show();
    }

    void ContinueGameAction()
    {
        UISound.Click();
        // A save without a home town goes back to home town selection.
        if (Player.Instance.map.HasHomeTown){
            StartGame();

        } else {
            ShowHomeTownSelection();
        }
    }

    /// <summary>
    /// The profile is loaded again once the main screen is shown, so a resumed tour's gig prompt
    /// opens over it.
    /// </summary>
    void StartGame()
    {
        CanvasStack.Pop();
        // Either screen may be left unset in the scene; each one is skipped when null.
        if (MainScreen != null) {
            CanvasStack.Push(MainScreen, false);    
        }
        if (TopBar != null) {
            TopBar.gameObject.SetActive(true);
        }
        ProfileManager.Load();
    }
    void CreditsButtonAction()
    {
        UISound.Click();
        CanvasStack.Push(creditsScreen, false);

    }

    void Update()
    {
        // Escape quits only while this menu is the top canvas, so it doesn't fire from behind
        // other screens.
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>()) {
            UISound.Click();
            Application.Quit();
        }
    }
}
