/*
 * Shows a list of achievements one at a time in a modal canvas, letting the player share the
 * current one to Facebook or Twitter before moving on. DisplayAchievements takes the list and
 * pushes the canvas. Each confirm pops it, then either pushes it again with the next entry or
 * hides the panel and runs the stored callback once. The Twitter flow runs from ShareTwitter to
 * ShareTwitterPostAuth to ConfirmTweetPublish, and its result handlers reveal a dismiss button
 * that acts like the main confirm button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class AchievementPanel : MonoBehaviour {

    private Canvas m_canvas;

    public Canvas canvas
    {
        get {
            if (m_canvas == null) {
                m_canvas = GetComponent<Canvas>();
            }
            return m_canvas;
        }
    }

    public Text messageLabel;
    public Button buttonConfirm;
    public Button facebookButton;
    public Button twitterButton;
    public Button confirmTweetButton;
    public Button cancelTweetButton;
    public Button logoutButton;
    public Image consultantImage;

    public Text tweetText;
    public Button finalDismissTweetButton;

    public GameObject TweetPrepPanel;
    public InputField TweetTextField;

    Action OnConfirm;

    public Image AchievementImage;
    public List<Sprite> achievementImages;

    private List<Achievement> achievementsToShow;
    private Achievement currentAchievement;

    public static AchievementPanel Instance
    {
        get
        {
            // Returns the panel reference held by UIManager, so it works only after UIManager's
            // Awake and reflects whatever is assigned there.
            return UIManager.Instance.achievementPanel;
        }

    }

    void Awake() {
        buttonConfirm.onClick.AddListener(ConfirmButtonPressed);
        confirmTweetButton.onClick.AddListener(ConfirmTweetPublish);
        facebookButton.onClick.AddListener(ShareFacebook);
        twitterButton.onClick.AddListener(ShareTwitter);
        cancelTweetButton.onClick.AddListener(CancelTweet);
        logoutButton.onClick.AddListener(LogoutTapped);
        finalDismissTweetButton.onClick.AddListener(ConfirmButtonPressed);

        // Outside Android and iOS players the two share buttons stay visible but are disabled.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            twitterButton.interactable = false;
            facebookButton.interactable = false;
        }
    }

    /// <summary>
    /// The list is consumed in place, so the caller's list empties as entries are shown. If the
    /// panel is already active, nothing is pushed or redrawn; the new list and callback replace the
    /// pending ones and later confirms pick them up.
    /// </summary>
    public void DisplayAchievements(List<Achievement> achievements, Action onConfirm = null) {
        consultantImage.sprite = Player.Instance.consultant.getLargeImage();
        OnConfirm = onConfirm;
        achievementsToShow = achievements;
        if (!gameObject.activeSelf) {
            ShowNextAchievement();
            CanvasStack.Push(canvas, false);
        }
    }

    public void DisplayAchievement(Achievement achievement, Action onConfirm = null) {
        
        List<Achievement> achievements = new List<Achievement> { achievement };
        DisplayAchievements(achievements, onConfirm);

    }

    private void ShowNextAchievement() {
        // Takes the last entry, so a list [A, B, C] is shown as C, then B, then A. Remove drops
        // one matching entry, so the count falls by one each time.
        currentAchievement = achievementsToShow.LastOrDefault();
        AchievementImage.sprite = getImageForAchievement(currentAchievement);
        achievementsToShow.Remove(currentAchievement);

        messageLabel.text = currentAchievement.DisplayString;
        TweetPrepPanel.SetActive(false);
    }

    public void ConfirmButtonPressed() {
        // The canvas is always popped and is pushed again only when another entry remains, so the
        // stack holds at most one push of this panel.
        CanvasStack.Pop();

        if(achievementsToShow.Count > 0) {
            CanvasStack.Push(canvas, false);
            ShowNextAchievement();
        } else {
            gameObject.SetActive(false);

            if (OnConfirm != null)
            {
                // The callback is cleared before it runs, so one confirm invokes it at most once,
                // and a callback that calls DisplayAchievements again can install a new callback
                // without having it wiped afterwards.
                Action cache = OnConfirm;
                OnConfirm = null;
                cache();
            }
        }
    }

    private Sprite getImageForAchievement(Achievement a)
    {
        // Each image type maps to a fixed slot, so achievementImages needs at least seven sprites
        // in this order; unknown types reuse slot 0.
        switch (a.imageType)
        {
            case Achievement.ImageType.Advertising:
                return achievementImages[0];
            case Achievement.ImageType.Cities:
                return achievementImages[1];
            case Achievement.ImageType.Fans:
                return achievementImages[2];
            case Achievement.ImageType.Money:
                return achievementImages[3];
            case Achievement.ImageType.Music:
                return achievementImages[4];
            case Achievement.ImageType.Swag:
                return achievementImages[5];
            case Achievement.ImageType.Touring:
                return achievementImages[6];
            default:
                return achievementImages[0];
        }
    }

    /// <summary>
    /// SOCIAL STUFF
    /// </summary>
    /// 
    public void ShareFacebook()
    {
        Player.Instance.facebook.PostAchievement(currentAchievement);
    }

    public void ShareTwitter()
    {
        // The editable text is filled in first, and ShareTwitterPostAuth is handed over as the
        // callback that opens the prep panel.
        TweetTextField.text = GetTweet();
        Player.Instance.twitter.ShareAchievement(ShareTwitterPostAuth);
    }

    public void ShareTwitterPostAuth()
    {
        // Before posting, only confirm, cancel and logout are visible; the dismiss button stays
        // hidden until a result arrives.
        finalDismissTweetButton.gameObject.SetActive(false);
        confirmTweetButton.gameObject.SetActive(true);
        cancelTweetButton.gameObject.SetActive(true);
        logoutButton.gameObject.SetActive(true);
        TweetPrepPanel.SetActive(true);
        tweetText.text = "Posting to Twitter as " + TwitterCombo.loggedInUsername();
    }

    public void ConfirmTweetPublish()
    {
        TwitterManager.requestDidFinishEvent += TweetSuccess;
        TwitterManager.requestDidFailEvent += TweetFailed;

        TwitterCombo.postStatusUpdate(TweetTextField.text);
        // With these hidden, the panel offers no action until TweetSuccess or TweetFailed reveals
        // the dismiss button, which is wired to ConfirmButtonPressed.
        confirmTweetButton.gameObject.SetActive(false);
        cancelTweetButton.gameObject.SetActive(false);
        logoutButton.gameObject.SetActive(false);
    }

    public void TweetSuccess(object results)
    {
        tweetText.text = "Tweet Posted Successfully";
        finalDismissTweetButton.gameObject.SetActive(true);
    }

    public void TweetFailed(string error){
        tweetText.text = "There was an error posting to Twitter";
        finalDismissTweetButton.gameObject.SetActive(true);
    }

    public void CancelTweet() {
        TweetPrepPanel.SetActive(false);
    }

    public void LogoutTapped(){
        TwitterCombo.logout();
        TweetPrepPanel.SetActive(false);
    }

    public string GetTweet() {
        string s = "I unlocked an achievement in Music Mogul! " + currentAchievement.DisplayString;
        return s;
    }


    void Update()
    {
        // Escape, which Android also reports for its back button, confirms only while this canvas
        // is on top of the stack.
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>())
        {
            ConfirmButtonPressed();            
        }
    }

}
