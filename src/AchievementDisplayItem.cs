/*
 * Shows an achievement's display string and tints this object's Image with the unlocked or locked
 * colour from the cached flag, without re-running any unlock check.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementDisplayItem : MonoBehaviour {

    public Text text;
    public Color UnlockedColor;
    public Color LockedColor;

    public void setAchievement(Achievement achievement){
        this.text.text = achievement.DisplayString;
        if (achievement.CachedUnlockedValue) {
            GetComponent<Image>().color = UnlockedColor;
        } else {
            GetComponent<Image>().color = LockedColor;
        }
    }
}
