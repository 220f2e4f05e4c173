/*
 * A button that mirrors the top of the tutorial stack. It hides when there is no tutorial with
 * content, blinks while that tutorial is unseen, and toggles the context panel when clicked. It
 * listens to TutorialManager changes for its whole lifetime and redraws on each change and each
 * time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;






[RequireComponent(typeof(Button))]
public class TutorialButton : MonoBehaviour
{
    public TutorialContextPanel panel;
    public Image buttonImage;
    public GameObject Icon;
    public Button button;

    public bool Blink;
    public float BlinkSpeed = 4.0f;
    public Color Color1 = Color.white;
    public Color Color2 = Color.black;

    void Awake()
    {
        button = gameObject.GetComponent<Button>();
        button.onClick.AddListener(OnClick);

        TutorialManager.AddListener(UpdateButton);
    }

    void OnDestroy()
    {
        // The event is static, so unsubscribing keeps it from calling into a destroyed object.
        TutorialManager.RemoveListener(UpdateButton);
    }

    void OnEnable()
    {
        button.image.sprite = Player.Instance.consultant.getImage();
        UpdateButton();
    }

    void UpdateButton()
    {
        StopBlinking();

        if (!TutorialManager.IsEmpty)
        {
            ITutorialInfo tutorialInfo = TutorialManager.Peek();

            gameObject.SetActive(tutorialInfo.HasTutorialContent);

            if (tutorialInfo.HasTutorialContent && !TutorialManager.HasSeen(tutorialInfo.TutorialKey))
            {
                StartBlinking();
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        UISound.Click();
        ToggleTutorial();        
    }

    public void ToggleTutorial()
    {
        if (panel.gameObject.activeSelf)
        {
            panel.ClosePanel();
        }
        else
        {
            if (TutorialManager.Peek() != null)
            {
                panel.Show(TutorialManager.Peek());
            }
        }

        StopBlinking();
    }

    void StartBlinking()
    {
        Blink = true;
        Icon.gameObject.SetActive(true);
    }

    void StopBlinking()
    {
        Blink = false;
        // Restores full alpha but keeps the last blended RGB, so the image stays at whatever
        // colour the blink stopped on.
        buttonImage.color = new Color(buttonImage.color.r,
                                        buttonImage.color.g,
                                        buttonImage.color.b, 1);
        
        Icon.gameObject.SetActive(false);
    }

    void Update()
    {
        if (Blink)
        {
            // The sine is remapped from -1..1 to 0..1; at BlinkSpeed 4 one full cycle takes about
            // 1.57 seconds.
            buttonImage.color = Color.Lerp(Color1, Color2, (Mathf.Sin(Time.timeSinceLevelLoad * BlinkSpeed) + 1) / 2);
        }
    }
}
