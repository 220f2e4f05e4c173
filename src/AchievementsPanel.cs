/*
 * Shows the achievement list as a scrollable set of prefab rows, built each time the panel is
 * enabled and destroyed when it is disabled. Enabling first runs CheckNewAchievements, so each
 * achievement's cached unlock state is current before its row is set up.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementsPanel : MonoBehaviour {

	public GameObject AchievementItemPrefab;
	public List<GameObject> items;
	public UnityEngine.UI.ScrollRect scrollRect;

    void OnEnable()
    {
    	Player.Instance.achievementHandler.CheckNewAchievements();
        CreateData();
    }
    void OnDisable()
    {
       DestroyData();
    }

    private void CreateData()
    {
        List<Achievement> achievements = Player.Instance.achievementHandler.Achievements;
        items = new List<GameObject>();
        foreach (Achievement achievement in achievements)
        {
            items.Add(AddAchievementsItem(achievement));
        }
        // A value of 1 is the top of the scroll range, so the list opens at its first entry.
        scrollRect.verticalNormalizedPosition = 1;
    }

    private void DestroyData()
    {
        foreach(GameObject achievementItem in items)
        {
            Destroy(achievementItem.gameObject);
        }
    }

    private GameObject AddAchievementsItem(Achievement achievement)
    {
        GameObject achievementItem = Instantiate(AchievementItemPrefab);
        RectTransform rect = achievementItem.GetComponent<RectTransform>();
        // The prefab is parented with worldPositionStays true, so its scale is reset to 1
        // afterwards.
        rect.SetParent(transform, true);
        rect.localScale = new Vector3(1, 1, 1);
        AchievementDisplayItem displayItem = achievementItem.GetComponent<AchievementDisplayItem>();
        displayItem.setAchievement(achievement);
        return achievementItem;
    }

}
