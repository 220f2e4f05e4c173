using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The consultant's button on the home-town map; it opens the tutorial on choosing a home town.
/// </summary>
[RequireComponent(typeof(Button))]
public class SelectHomeTownTutorialButton : MonoBehaviour, ITutorialInfo
{
    public bool HasTutorialContent
    {
        get { return true; }
    }

    public string TutorialKey
    {
        get { return "SelectHomeTown"; }
    }

    public bool TutorialSeen { get; set; }

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            UISound.Click();
            ShowTutorial();
        });
    }

    /// <summary>
    /// Called once the consultant is chosen: shows their picture and opens the tutorial.
    /// </summary>
    public void ReloadAvatarAndDisplay()
    {
        GetComponent<Button>().image.sprite = Player.Instance.consultant.getImage();
        ShowTutorial();
    }

    void ShowTutorial()
    {
        UIManager.Instance.tutorialContextPanel.Show(this);
    }
}
