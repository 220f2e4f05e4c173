using UnityEngine;

using UnityEngine.UI;

public class CurrentAdCampeignPanel : MonoBehaviour {

    // Text element to update
    public Text currentAdCampeignText;

    private void Awake()
    {
        // Fixed placeholder text, set once when the object first wakes.
        SetText();
    }

    // Set the placeholder text
    private void SetText()
    {
        currentAdCampeignText.text = "This panel will display a list of current ad campeigns";
    }
}
