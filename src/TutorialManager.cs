/*
 * Keeps a stack of currently relevant tutorials and a list of tutorial keys the player has seen.
 * Both are exposed through static methods backed by the single instance set in Awake. Push and
 * Remove raise a static change event for listeners, and the seen list is saved and loaded through
 * the profile data interface.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TutorialManager : MonoBehaviour, IProfileData
{
    public delegate void TutorialListChangeHandler();
    static event TutorialListChangeHandler TutorialChanges;

	private List<ITutorialInfo> tutorialList;
    private List<string> seenTutorials;
    private static TutorialManager instance;

    #region IProfileData implementation
    public string SaveDataKey
    {
        get { return "TutorialInfo"; }
    }
    public object CollectSaveData()
    {
        return seenTutorials.ToArray();
    }
    public void ReadSaveData(object JSONObject)
    {
        // Expects a list of strings: a non-list makes listFromJson null and the loop throws, and a
        // non-string item fails the cast.
        var listFromJson = JSONObject as IList;
        seenTutorials = new List<string>();

        foreach (var item in listFromJson)
        {
            seenTutorials.Add((string)item);
        }
    }
    public void ResetProfileData()
    {
        seenTutorials = new List<string>();
    }
    #endregion

    public static void AddToSeenList(ITutorialInfo tutInfo)
    {
        // Adds the key without checking for duplicates, so callers test HasSeen first; this also
        // raises no change event.
        instance.seenTutorials.Add(tutInfo.TutorialKey);
    }

    public static bool HasSeen(ITutorialInfo tutorial)
    {
        return instance.seenTutorials.Contains(tutorial.TutorialKey);
    }

    public static bool HasSeen(string teachableMoment)
    {
        return instance.seenTutorials.Contains(teachableMoment);
    }

	void Awake ()
	{
		instance = this;
		tutorialList = new List<ITutorialInfo>();
        seenTutorials = new List<string>();
        ProfileManager.AddProfileData(this);
    }

    public static void AddListener(TutorialListChangeHandler handler )
    {
        TutorialChanges += handler;
    }

    public static void RemoveListener(TutorialListChangeHandler handler)
    {
        TutorialChanges -= handler;
    }

    static void Changes()
    {
        if (TutorialChanges != null)
        {
            TutorialChanges();
        }
    }

    public static void Push(ITutorialInfo info)
    {
		instance.tutorialList.Add (info);
        Changes();
    }

    public static void Remove (ITutorialInfo info)
	{
        // On an empty stack nothing happens; otherwise the event fires even if info was not in the
        // list.
        if (!IsEmpty)
        {
            instance.tutorialList.Remove(info);
            Changes();
        }	 
	}

    public static ITutorialInfo Peek()
    {
        // Reads the newest entry, so callers check IsEmpty first; an empty list gives index -1,
        // which throws.
        return instance.tutorialList[instance.tutorialList.Count - 1];
    }


	public static bool IsEmpty
	{
		get 
		{
			return 0 == instance.tutorialList.Count;
		}

	}
}
