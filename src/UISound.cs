/*
 * Plays interface sounds through a static accessor to the scene instance that is set in Awake.
 */
using UnityEngine;

public class UISound : MonoBehaviour
{
    private static UISound instance;

    public AudioClip defaultButtonClick;

    public static UISound Instance
    {
        get
        {
            if (!instance)
            {
                Debug.LogError("No UIManager instance");
            }
            return instance;
        }
    }

    public static void Play(AudioClip clip)
    {
        // PlayClipAtPoint spawns a temporary audio source at the main camera, so a camera tagged
        // MainCamera must exist.
        AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
    }

    public static void Click()
    {
        Play(Instance.defaultButtonClick);
    }

    void Awake()
    {
        instance = this;
    }
}
