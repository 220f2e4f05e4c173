/*
 * Shows the player's cash as a label that counts toward each new balance, with a +/- badge for the
 * latest change. Display only stores the next target unless told to snap. LateUpdate turns a new
 * target into a change amount and a speed, and Update steps the shown value and the badge timer,
 * redrawing through UpdateLabel.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CashLabel : MonoBehaviour
{
    public Text moneyText;
    public Text changeText;
    public Image changeBackground;

    public Color positiveChangeColor;
    public Color negativeChangeColor;

    public float displayChangeTime;
    public float lerpChangeTime;

    float targetValue;
    float nextTargetValue;
    float currentValue;
    float seekSpeed;
    float changeDisplayed;
    float currentChangeDisplayTime;


    void Awake()
    {
        moneyText = GetComponent<Text>();
        // Changes made while a profile is loading snap to the new value instead of animating.
        Player.Instance.bank.MoneyChanged += (bank => Display(bank.Cash, !ProfileManager.IsLoading));
    }

    void OnEnable()
    {
        Display(Player.Instance.bank.Cash, false);
    }

    void Display(float value, bool animate)
    {
        // Several calls in one frame collapse into one, since LateUpdate reads only the last
        // value.
        nextTargetValue = value;
        if (!animate) {
            // A full timer hides the badge. Setting target and current to the same value leaves
            // LateUpdate no new change to start.
            currentChangeDisplayTime = displayChangeTime;
            targetValue = currentValue = value;
            UpdateLabel();
        }
    }

    void Update()
    {
        if (targetValue != currentValue || currentChangeDisplayTime < displayChangeTime) {
            float speedAmount = seekSpeed * Time.deltaTime;
            // Stops on the target, and stays there while the badge shows, instead of overshooting
            // when one step would pass it.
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
            // The speed makes the remaining gap close in lerpChangeTime seconds: going from 100 to
            // 250 with 0.5 gives 300 per second.
            seekSpeed = (targetValue - currentValue) / lerpChangeTime;
        }
    }

    void UpdateLabel()
    {
        // The minus sign is written before the dollar sign, so -1234.5 shows as -$1,234.50.
        moneyText.text = string.Format((currentValue < 0 ? "-" : string.Empty) + "${0:#,0.00}", Mathf.Abs(currentValue));
        changeText.text = string.Format((changeDisplayed >= 0 ? "+" : "-") + "${0:#,0}", Mathf.Abs(changeDisplayed));
        Color color = changeDisplayed >= 0 ? positiveChangeColor : negativeChangeColor;
        float factor = Mathf.Clamp01(currentChangeDisplayTime / displayChangeTime);
        // The badge stays fully visible until displayChangeTime has passed, then disappears at
        // once with no fade.
        float alpha = (factor >= 1f ? 0 : 1);
        color.a = alpha;
        changeText.color = color;
        Color backColor = changeBackground.color;
        backColor.a = alpha;
        changeBackground.color = backColor;
    }
}
