/*
 * Banner that announces a teachable moment with its localized title. When clicked, it opens the
 * tutorial panel for the last moment passed to Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeachableMomentsPanel : MonoBehaviour {

    public Text Message;
    public Button ButtonComponent;
    public TutorialContextPanel tutPanel;
    public TeachableMoment ToShow;
    /// <summary>
    /// This class does not set Instance; it is whichever panel UIManager holds.
    /// </summary>
    static public TeachableMomentsPanel Instance { get { return UIManager.Instance.teachableMomentsPanel; } }


    public void Show(TeachableMoment teachableMoment)
    {
        ToShow = teachableMoment;
        Message.text = "Teachable Moment click here to see more " + Localization.Get(teachableMoment.TitleKey);
        gameObject.SetActive(true);
    }

    void Awake()
    {
        ButtonComponent.onClick.AddListener(OpenTutorialPanel);
    }

    void OpenTutorialPanel()
    {
        tutPanel.Show(ToShow);
    }
}
