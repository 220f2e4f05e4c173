/*
 * Displays a tutorial's localized title and text as pages split on the page delimiter. The More
 * button steps through the pages, and Exit or Escape pops the canvas. Showing a tutorial also
 * records it as seen.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Canvas))]
public class TutorialContextPanel : MonoBehaviour
{

    public const string PAGE_DELIMITER_TEXT = "<PAGE>";

    public Text Title;
    public Text Content;
    public Image consultantImage;
    string[] chunkedContent;
    int page;

    public Button ExitButton;
    public Button MoreButton;

    void Awake()
    {
        ExitButton.onClick.AddListener(() =>
        {
            UISound.Click();
            ClosePanel();
        });

        MoreButton.onClick.AddListener(MoreButtonClicked);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == gameObject.GetComponent<Canvas>())
        {
            UISound.Click();
            ClosePanel();
        }
    }



    public void Show(ITutorialInfo tutorial)
    {
        consultantImage.sprite = Player.Instance.consultant.getLargeImage();
        if (!gameObject.activeSelf)
        {
            // The canvas is pushed only when the panel is inactive, so calling Show while it is
            // open swaps the content without stacking another push.
            CanvasStack.Push(gameObject.GetComponent<Canvas>(), false);
        }
        Title.text = Localization.Get(tutorial.TutorialKey + "TutTitle").ToUpper();
        // Example: "A<PAGE>B<PAGE>C" yields three pages, and empty pages are kept.
        chunkedContent = Localization.Get(tutorial.TutorialKey + "TutText").Split(new string[] { PAGE_DELIMITER_TEXT }, System.StringSplitOptions.None);
        page = 0;

        if (!TutorialManager.HasSeen(tutorial))
        {
            TutorialManager.AddToSeenList(tutorial);
        }

        // Shown again on every call; UpdateTextAndButtons hides it when there is only one page.
        MoreButton.gameObject.SetActive(true);
        

        UpdateTextAndButtons();
    }

    public void MoreButtonClicked()
    {
        UISound.Click();
        ++page;
        UpdateTextAndButtons();
    }

    public void UpdateTextAndButtons()
    {
        // More disappears on the last page, for example page 2 of 3, which keeps page inside the
        // array.
        if (page >= chunkedContent.Length - 1)
        {
            MoreButton.gameObject.SetActive(false);
            
        }
        Content.text = chunkedContent[page];
    }

    public void ClosePanel()
    {
        CanvasStack.Pop();
    }
}
