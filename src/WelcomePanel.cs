using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greets a new game over the home-town map; continuing opens the consultant panel.
/// </summary>
public class WelcomePanel : MonoBehaviour
{
    public Canvas canvas;
    public Button ContinueButton;
    public ChooseConsultantPanel chooseConsultantPanel;

    void Awake()
    {
        ContinueButton.onClick.AddListener(ContinueButtonPressed);
    }

    public void Show()
    {
        CanvasStack.Push(canvas);
    }

    public void ContinueButtonPressed()
    {
        UISound.Click();
        CanvasStack.Pop();
        chooseConsultantPanel.Show();
    }
}
