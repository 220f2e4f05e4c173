/*
 * Scales and fades a ring around a tap prompt by how far song time is from the beat. It uses one
 * curve inside the ±epsilon hit window and another outside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniGameTapEventTimingRing : MonoBehaviour
{
    public float minScale;
    public float maxScale;

    public AnimationCurve durationBasedCurve;
    public AnimationCurve epsilonBasedCurve;

    public void SetAppearance(float beatOffset, float duration, float epsilon)
    {
        float scale;
        if (Mathf.Abs(beatOffset) <= epsilon)
        {
            // Inside the window the curve input runs from -1 to 1.
            scale = minScale + (maxScale - minScale) * epsilonBasedCurve.Evaluate(beatOffset/epsilon);
        }
        else
        {
            // Outside the window the offset is measured from the window edge and divided by the
            // rest of the visible duration, e.g. offset -1.2, epsilon 0.2 and duration 2 give -1.0
            // / 1.8 ≈ -0.56.
            float remainingOffset = 0f;
            if (beatOffset < 0f)
            {
                remainingOffset = beatOffset + epsilon;
            }
            else
            {
                remainingOffset = beatOffset - epsilon;
            }
            scale = minScale + (maxScale - minScale) * durationBasedCurve.Evaluate(remainingOffset / (duration - epsilon));
        }

        transform.localScale = new Vector3(scale, scale, scale);

        GetComponent<Image>().color = new Color(1f, 1f, 1f, (epsilon - beatOffset) / epsilon);

    }
}
