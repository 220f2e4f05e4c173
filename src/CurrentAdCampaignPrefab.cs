/*
 * Fills one campaign row with the town name, the ad type and the remaining duration.
 */
using UnityEngine;
using UnityEngine.UI;
public class CurrentAdCampaignPrefab : MonoBehaviour
{
    public Text TownNameTextField;
    public Text AdTypeTextField;
    public Text RemaningDurationTextField;
    string[] TownNameSizeHack = new string[]{
        "Rivier-du-loup",
        "Stephenville",
        "Tuktoyaktuk",
        "Charlottetown",
        "Summerside"
    };
    public void Init(Town town, AdCampaign ad)
    {
        transform.localScale = Vector3.one;
        TownNameTextField.text = town.Name;
        AdTypeTextField.text = string.Format("{0}", ad.adType);
        RemaningDurationTextField.text = string.Format("Duration: {0}", ad.Duration);
        // This is an exact, case-sensitive match against the listed town names; on a match, for
        // example Tuktoyaktuk, the best-fit text size is capped at 30.
        if (System.Array.FindIndex<string>(TownNameSizeHack, x => x.Equals(town.Name)) != -1)
        {
            TownNameTextField.resizeTextMaxSize = 30;
        }
    }
}
