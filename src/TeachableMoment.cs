/*
 * A tutorial entry identified only by a key string; it opens the shared context panel once for
 * each key the player has not yet seen.
 */
using UnityEngine;

public class TeachableMoment : ITutorialInfo 
{
    public string tutorialKey;

    public TeachableMoment(string keybase)
    {
        tutorialKey = keybase;
    }

    public bool HasTutorialContent
    {
        get { return true; }
    }
    public string TutorialKey
    {
        get { return tutorialKey; }
    }
    public bool TutorialSeen
    {
        get;
        set;
    }

    public void Show()
    {
        if (!TutorialManager.HasSeen(this))
        {
            UIManager.Instance.tutorialContextPanel.Show(this);

        }
    }

    public string TitleKey
    {
        // Appends a fixed suffix, so the key "shop" gives "shopTitle" here and "shopText" from
        // TextKey.
        get { return TutorialKey + "Title"; }
    }

    public string TextKey
    {
        get { return TutorialKey + "Text"; }
    }
}
