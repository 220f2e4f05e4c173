/*
 * Plays the clip once at the main camera each time the object is enabled.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour
{
    public AudioClip audioClip;
    void OnEnable()
    {
        AudioSource.PlayClipAtPoint(audioClip, Camera.main.transform.position);
    }
}
