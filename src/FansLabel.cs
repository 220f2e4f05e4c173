/*
 * Shows the total fan count with the same count-up and change-badge scheme as the cash label, but
 * is fed by a static event instead of a bank event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class FansLabel : MonoBehaviour
{
    public Text fansText;
    public Text changeText;
    public Image changeBackground;

    public Color positiveChangeColor;
    public Color negativeChangeColor;

    public float displayChangeTime;
    public float lerpChangeTime;


    int targetValue;
    int nextTargetValue;
    float currentValue;
    float seekSpeed;
    int changeDisplayed;
    float currentChangeDisplayTime;

    /// <summary>
    /// The event is static, so any code can announce a fan change through FansChanged without
    /// holding a label. Each label instance subscribes in Awake.
    /// </summary>
    public static event Action fansChanged;
    public static void FansChanged()
    {
        // With no subscribers the event is null, so this check keeps the call from throwing.
        if (fansChanged != null) {
            fansChanged();
        }
    }

    int TotalFans { get { return Player.Instance.map.GetFans(); } }

    void Awake()
    {
        fansChanged += () => Display(TotalFans, !ProfileManager.IsLoading);
    }

    void OnEnable()
    {
        Display(TotalFans, false);
    }

    void Display(int value, bool animate)
    {
        // Targets are whole fans while the shown value is a float, so the shown value can move by
        // fractions between frames.
        nextTargetValue = value;
        if (!animate) {
            currentChangeDisplayTime = displayChangeTime;
            currentValue = targetValue = value;
            UpdateLabel();
        }
    }


    void Update()
    {
        if (targetValue != currentValue || currentChangeDisplayTime < displayChangeTime) {
            float speedAmount = seekSpeed * Time.deltaTime;
            if (currentValue <= targetValue && currentValue + speedAmount >= targetValue ||
                currentValue >= targetValue && currentValue + speedAmount <= targetValue) {

                currentValue = targetValue;
            } else {
                currentValue += speedAmount;
            }
            currentChangeDisplayTime += Time.deltaTime;
            UpdateLabel();
        }
    }

    void LateUpdate()
    {
        if (nextTargetValue != targetValue) {
            currentChangeDisplayTime = 0f;
            changeDisplayed = nextTargetValue - targetValue;
            targetValue = nextTargetValue;
            // Example: going from 1,000 to 1,300 with lerpChangeTime 2 climbs 150 fans per second.
            seekSpeed = (targetValue - currentValue) / lerpChangeTime;
        }
    }

    void UpdateLabel()
    {
        // The float is formatted with no decimals and with thousands separators, so 1234.6 shows
        // as 1,235.
        fansText.text = string.Format("{0:#,0}", currentValue);
        changeText.text = string.Format((changeDisplayed >= 0 ? "+" : "-") + "{0:#,0}", Mathf.Abs(changeDisplayed));
        Color color = changeDisplayed >= 0 ? positiveChangeColor : negativeChangeColor;
        float factor = Mathf.Clamp01(currentChangeDisplayTime / displayChangeTime);
        float alpha = (factor >= 1f ? 0 : 1);
        color.a = alpha;
        changeText.color = color;
        Color backColor = changeBackground.color;
        backColor.a = alpha;
        changeBackground.color = backColor;
    }
}
