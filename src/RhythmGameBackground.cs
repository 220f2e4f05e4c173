/*
 * Swaps the background image each time the manager's song beat changes. It cycles through
 * GoodFrames by beat number and tints the image with a random color from Colors.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RhythmGameBackground : MonoBehaviour
{
    public List<Sprite> GoodFrames;
    public List<Sprite> BadFrames;
    public List<Color> Colors;

    public Image image;
    public MiniGameTimedEventManager manager;

    private int CurrentBeat;

	// Update is called once per frame
	void Update () 
    {
        int newBeat = manager.GetBeat();
        if (newBeat != CurrentBeat)
        {
            ChangeBackground(newBeat);
            CurrentBeat = newBeat;
        }
	}

    void ChangeBackground(int beat)
    {
        // Frames repeat by beat number, e.g. beat 7 with 3 frames shows frame 1.
        image.sprite = GoodFrames[beat % GoodFrames.Count];
        image.color = Colors[Random.Range(0,Colors.Count)];
    }
}
