/*
 * Runs a venue price negotiation over the venue's NegotiationSession. Show binds the session,
 * opens the flyout, resets the slider and picks a greeting from the session state. The slider sets
 * the offer as a fraction of the original cost and is held between the last offer and the current
 * asking cost. Make Offer sends the offer to the session and then shows acceptance, a counter or a
 * rejection; once the attempts run out, the offer controls are hidden. Accept pops the pushed
 * canvas and runs the success callback once.
 */
using UnityEngine;
using UnityEngine.UI;

public class NegotiationPanel : FlyoutPanel
{
    /// <summary>
    /// Attendance-to-capacity ratio below which the low-capacity teachable moment shows.
    /// </summary>
    public const float LOW_SHOW_THRESH = 0.1f;
    /// <summary>
    /// Town maximum attendance below which the empty-show teachable moment shows instead.
    /// </summary>
    public const int EMPTY_SHOW_THRESH = 20;

    private string[] offerTooLowDialogue = new string[]
    {
        "No way, that offer is far too low.",
        "What? No. Not by a long shot.",
        "That's unreasonable.",
        "You must be joking! What's your real offer?",
        "Surely you're not serious.",
    };

    private string[] counterOfferDialogue = new string[]
    {
        "I can only go as low as {0}.",
        "{0}.",
        "I'll settle for {0}.",
    };

    // Inspector
    public LocationFlyout flyoutBaseToUse;

    public Text OfferText;
    public Text AskingText;
    public Text OfferTitle;

    public RectTransform LastOfferLine;

    private Venue venue;
    private NegotiationSession session;
    private System.Action OnSuccess; // Accepted deal

    public UnityEngine.UI.Image[] TryImages;
    public Sprite TryWaitingSprite;
    public Sprite TrySuccessSprite;
    public Sprite TryFailSprite;

    public Slider offerSlider;

    /// <summary>
    /// The slider fraction times the original cost, then rounded; a value of 0.8 of max 1 with an
    /// original cost of 1000 gives 800 before rounding.
    /// </summary>
    float YourOffer { get { return Mathfx.RoundSignificantFraction(offerSlider.value / offerSlider.maxValue * session.originalCost, 0.5f, 2); } }

    public override bool HasTutorialContent
    {
        get
        {
            return true;
        }
    }

    public override string TutorialKey
    {
        get
        {
            return gameObject.name;
        }
    }

    //*************************//

    void Awake()
    {
        offerSlider.onValueChanged.AddListener(OnSliderChange);
    }

    void OnSliderChange(float val)
    {
        // The label is written before clamping; if a clamp below changes the value, the handler
        // runs again and rewrites the label with the clamped offer.
        OfferText.text = string.Format("${0:#,0}", YourOffer);

        // Offers can go no higher than the current asking cost and no lower than the previous
        // offer.
        if (YourOffer > session.currentCost)
            offerSlider.value = CostToSliderValue(session.currentCost);
        if (YourOffer < session.lastOffer)
            offerSlider.value = CostToSliderValue(session.lastOffer);
    }

    float CostToSliderValue(float cost)
    {
        // Maps a cost back to a slider value; with min 0, max 1 and an original cost of 1000, a
        // cost of 600 gives 0.6.
        return Mathf.Lerp(offerSlider.minValue, offerSlider.maxValue, Mathf.InverseLerp(offerSlider.minValue * session.originalCost, offerSlider.maxValue * session.originalCost, cost));
    }

    float CostToDisplayPoint(float cost)
    {
        // Returns a 0 to 1 fraction of the slider's cost range, used as the x anchor of the
        // last-offer marker.
        return Mathf.InverseLerp(offerSlider.minValue * session.originalCost, offerSlider.maxValue * session.originalCost, cost);
    }

    public void Show(ref Venue venue, System.Action OnSuccess)
    {
        this.venue = venue;
        this.OnSuccess = OnSuccess;

        session = venue.negotiation;

        flyoutBaseToUse.OpenPanel(this);
        flyoutBase.Location = venue.LocationSO;

        flyoutBase.tutorialToShow = this;

        SetUpButtons();

        offerSlider.gameObject.SetActive(true);
        // Starting at max puts the offer at the full original cost; if the value changes, the
        // handler pulls it down to the current asking cost.
        offerSlider.value = offerSlider.maxValue; // Reset your position
        OfferTitle.gameObject.SetActive(true);

        UpdateLabels();

        // Reopening a finished negotiation shows its end state instead of the greeting.
        if (session.offerAccepted)
        {
            UpdateDialogueAccepted();
            HideOfferButton();
        }
        else if (session.attemptsMade >= NegotiationSession.MAX_ATTEMPTS)
        {
            UpdateDialogueCounterOfferFinal();
            HideOfferButton();
        }
        else
        {
            UpdateDialogueShow();
        }

        // Popped again in AcceptDeal.
        CanvasStack.Push(flyoutBase.gameObject.GetComponent<Canvas>() , false);

        // The empty-show check wins over the low-capacity check.
        if (venue.town.MaxAttendance < EMPTY_SHOW_THRESH)
        {
            TeachableMoment teachable = new TeachableMoment("Teachable_EmptyShow");
            teachable.Show();
        }
        else if (((float) venue.town.MaxAttendance / venue.capacity) < LOW_SHOW_THRESH)
        {
            TeachableMoment teachable = new TeachableMoment("Teachable_LowCapacityShow");
            teachable.Show();
        }
    }

    void SetUpButtons()
    {
        flyoutBase.SetAction1("Make Offer", NegotiateCost);
        flyoutBase.SetAction2("Accept", AcceptDeal);
    }

    void UpdateLabels()
    {
        OfferText.text = string.Format("${0:#,0}", YourOffer);
        AskingText.text = string.Format("Their Offer: ${0:#,0}", session.currentCost);

        // TryImages needs at least as many entries as attemptStatus.
        for (int i = 0; i < session.attemptStatus.Length; i++)
        {
            if (session.attemptStatus[i] == NegotiationAttemptStatus.Waiting)
                TryImages[i].sprite = TryWaitingSprite;
            else if (session.attemptStatus[i] == NegotiationAttemptStatus.Success)
                TryImages[i].sprite = TrySuccessSprite;
            else TryImages[i].sprite = TryFailSprite;
        }

        // A last offer of zero means no offer has been made yet, so the marker is hidden.
        if (session.lastOffer > 0)
        {
            LastOfferLine.gameObject.SetActive(true);
            float lastOfferPoint = CostToDisplayPoint(session.lastOffer);
            // Equal min and max anchors pin the marker at that fraction of the width.
            LastOfferLine.anchorMax = LastOfferLine.anchorMin = new Vector2(lastOfferPoint, 0.5f);
        }
        else
        {
            LastOfferLine.gameObject.SetActive(false);
        }
    }

    void NegotiateCost()
    {
        if (session.attemptsMade >= NegotiationSession.MAX_ATTEMPTS)
        {
            Debug.LogWarning("Tried to negotiate cost when max attempts already reached");
            return;
        }

        session.MakeOffer(YourOffer);

        if (session.offerAccepted)
        {
            OfferAccepted();
        }
        else
        {
            // A successful attempt that was not accepted is treated as a counter offer.
            if (session.LastStatus == NegotiationAttemptStatus.Success)
                OfferCountered();
            else OfferRejected();

            if (session.attemptsMade >= NegotiationSession.MAX_ATTEMPTS) // Set dialogue or change button on their last offer
            {
                UpdateDialogueCounterOfferFinal();
                HideOfferButton();
            }
        }
    }

    #region Dialogue

    void OfferAccepted()
    {
        // The agreed cost is floored for the venue; 812.7 becomes 812.
        venue.cost = Mathf.Floor(session.currentCost);
        UpdateLabels();
        UpdateDialogueAccepted();
        HideOfferButton();
    }

    void OfferCountered()
    {
        venue.cost = Mathf.Floor(session.currentCost);
        UpdateLabels();
        UpdateDialogueCounterOffer(session.currentCost);
    }

    void OfferRejected()
    {
        UpdateLabels();
        UpdateDialogueOfferTooLow();
    }

    void HideOfferButton()
    {
        // The button is relabelled and given no action.
        flyoutBase.SetAction1("Gone", null);
        offerSlider.gameObject.SetActive(false);
        OfferTitle.gameObject.SetActive(false);
    }

    void UpdateDialogueCounterOfferFinal()
    {
        flyoutBase.DialogueText.text = string.Format("My final offer is ${0:#,0}.\nTake it or leave it.", session.currentCost);
    }

    void UpdateDialogueAccepted()
    {
        flyoutBase.DialogueText.text = string.Format("It's a deal.");
    }

    void UpdateDialogueOfferTooLow()
    {
        // The integer Random.Range excludes its maximum, so every line can be picked.
        flyoutBase.DialogueText.text = string.Format(offerTooLowDialogue[UnityEngine.Random.Range(0, offerTooLowDialogue.Length)]);
    }

    void UpdateDialogueCounterOffer(float counterOffer)
    {
        flyoutBase.DialogueText.text = string.Format(counterOfferDialogue[UnityEngine.Random.Range(0, counterOfferDialogue.Length)], string.Format("${0:#,0}", counterOffer));
    }

    void UpdateDialogueShow()
    {
        flyoutBase.DialogueText.text = string.Format("Hello, what can I do for you?");
    }

    #endregion Dialogue

    void AcceptDeal()
    {
        CloseCanvas();

        if (OnSuccess != null)
            OnSuccess();
        else Debug.LogWarning("OnSuccess is null", gameObject);

        // Cleared so a second Accept does not run the callback again; it logs a warning instead.
        OnSuccess = null;
    }

    void CloseCanvas()
    {
        CanvasStack.Pop();
    }
}
