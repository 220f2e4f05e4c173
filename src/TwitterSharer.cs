using UnityEngine;

/// <summary>
/// Encapsulates the Twitter Sharing in C#. 
/// </summary>
public class TwitterSharer  {

    /// <summary>
    /// Set by ShareAchievement and run by ShareDialog, either directly or after a successful login.
    /// </summary>
    System.Action displayTweetConfirmSheet;

    string consumerKey = "YOUR_TWITTER_CONSUMER_KEY";
    string consumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";
    public TwitterSharer()
    {
        TwitterCombo.init(consumerKey, consumerSecret);
        // Subscribed once per instance, so the stored action also runs every time the plugin
        // reports a successful login.
        TwitterManager.loginSucceededEvent += ShareDialog;
    }
    
    /// <summary>
    /// Logs in to Twitter and then shows the tweet confirmation sheet
    /// </summary>
    /// <param name="displayTweetAction">Action that displays the tweet confirmation sheet</param>
    public void ShareAchievement(System.Action displayTweetAction = null)
    {
        // Stored before logging in because the action may run later, from the login success event.
        displayTweetConfirmSheet = displayTweetAction;
        Login();
    }


    void Login()
    {
        Debug.Log("Logging in");
        if (!TwitterCombo.isLoggedIn())
        {
            TwitterCombo.showLoginDialog();
        }         
        else
        {
            // Without a username the login's success event shows the sheet.
            if (TwitterCombo.loggedInUsername() == null)
            {
                TwitterCombo.showLoginDialog();
            }
            else
            {
                ShareDialog(null);
            }
        }
    }

    /// <summary>
    /// Takes a string only to match loginSucceededEvent; the argument is ignored, and a null action
    /// does nothing.
    /// </summary>
    public void ShareDialog(string s)
    {
        if (displayTweetConfirmSheet != null)
        {
            displayTweetConfirmSheet();
        }
    }
}
