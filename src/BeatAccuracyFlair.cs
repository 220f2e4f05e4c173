/*
 * Removes its flair object as soon as its legacy animation has stopped playing.
 */
using UnityEngine;

public class BeatAccuracyFlair : MonoBehaviour {
	void Update () 
    {
        if (!animation.isPlaying) {
            Destroy (gameObject);
        }
	}
}
