using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A 0..1 rating over a row of images, each holding an equal share of it through its fill amount.
/// Three layers of the same row: the slots up to the cap, the variable part over them, and the
/// base part on top.
/// </summary>
public class ImageMeter : MonoBehaviour
{
    public Image[] slotImages;
    public Image[] variableImages;
    public Image[] baseImages;

    /// <summary>
    /// Floors a value to steps of the given fraction of one image: with five images and 0.5, to
    /// steps of 0.1.
    /// </summary>
    public float FloorToImageFraction(float value, float fraction)
    {
        float step = fraction / slotImages.Length;
        return Mathf.Floor(value / step) * step;
    }

    /// <summary>
    /// Fills the base part, then the variable part beyond it; nothing shows past the cap. With a
    /// step above 0 both ends are rounded to it.
    /// </summary>
    public void SetMeter(float baseValue, float variableValue, float cap, float step = 0)
    {
        float end = baseValue + variableValue;
        if (step > 0)
        {
            baseValue = Mathf.Round(baseValue / step) * step;
            end = Mathf.Round(end / step) * step;
        }

        Fill(slotImages, cap);
        Fill(variableImages, Mathf.Min(end, cap));
        Fill(baseImages, Mathf.Min(baseValue, cap));
    }

    static void Fill(Image[] images, float value)
    {
        for (int i = 0; i < images.Length; i++)
        {
            images[i].fillAmount = Mathf.Clamp01(value * images.Length - i);
        }
    }
}
