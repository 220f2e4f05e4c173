/*
 * Plays the Animator's SlideIn state each time the object is enabled.
 */
using UnityEngine;

public class SlideAnimation : MonoBehaviour {

    void OnEnable()
    {
        GetComponent<Animator>().Play("SlideIn");
    }
}
