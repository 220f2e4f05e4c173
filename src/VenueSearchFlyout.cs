/*
 * Lets the player browse the venues generated for a town one at a time and pick one to book.
 * ShowVenuesInTown builds the list, selects the first venue and pushes the canvas. Next, Prev and
 * horizontal swipes move through the list, and UpdateMenu redraws every field and the band gate
 * slider for the current venue. The accept button opens the negotiation panel, whose callback pops
 * this canvas and passes the chosen venue to the caller. While enabled, the flyout sits on the
 * tutorial stack.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class VenueSearchFlyout : MonoBehaviour, ITutorialInfo {
    const string notEnoughGearKey = "venue_need_gear";
    const string notEnoughFansKey = "venue_need_fans";

    List<Venue> venueList;
    Venue toDisplay;
    public Image background;
    public Button NextButton;
    public Button PrevButton;
    public Button AcceptButton;
    public Button NegotiationButton;

    public Text TitleText;
    public Text CapacityText;
    public Text CostText;
    public Text TypeText;
    public Text MerchCutText;

    public Text VenueTicketText;
    public Text BandTicketText;
    public Text PayoutText;
    public Text TicketPriceText;
    public Text NotEnoughGearText;
    public Text NotEnoughFansText;
    public RectTransform NotEnoughFansMeterContainer;
    public ImageMeter NotEnoughFansMeter;
    public Slider bandGateSlider;

    public GameObject[] FlatPayoutOnly;
    public GameObject[] GatePayoutOnly;

    public NegotiationPanel negotiationPanel;
    Action<Venue> onVenueSelected;

    public bool HasTutorialContent { get { return true; } }
    public string TutorialKey { get { return gameObject.name; } }
    public bool TutorialSeen { get; set; }

    // Use this for initialization
    void Start () {
        NextButton.onClick.AddListener(NextButtonPressed);
        PrevButton.onClick.AddListener(PrevButtonPressed);
        // The accept button leads to negotiation; the actual acceptance happens in
        // AcceptButtonPressed once the negotiation panel calls back.
        AcceptButton.onClick.AddListener(NegotiateButtonPressed);
    }

    void AcceptButtonPressed()
    {
        CanvasStack.Pop();
        if (onVenueSelected != null)
        {
            onVenueSelected(toDisplay);
        }
    }

    void NegotiateButtonPressed()
    {
        UISound.Click();

        // Passed by ref, so the negotiation panel can replace the venue that AcceptButtonPressed
        // later reports.
        negotiationPanel.Show(ref toDisplay, AcceptButtonPressed);
    }

    void OnEnable()
    {
        UpdateMenu();
        ResetBackground();

        // Pushed here and removed in OnDisable, so the tutorial stack matches whether the flyout
        // is visible.
        TutorialManager.Push(this);
    }

    Vector2 touchDownPosition;
    float swipeStartTime;
    public float maxSwipeTimeSeconds = 1.5f;
    public float minSwipeDistance  = 20;

    void Update()
    {
        // Swipes and Escape are handled only while this canvas is on top, so gestures on panels
        // stacked above it do not page through the venues.
        if (CanvasStack.Peek() == GetComponent<Canvas>())
        {
            ManageSwipeGestures();
        }

        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>())
        {
            Exit();
        }
    }

    private void ManageSwipeGestures()
    {
        // Mobile players track the first touch, and other platforms use the left mouse button.
        // Vector2.zero means no gesture is in progress, so a press exactly at the screen origin is
        // not tracked.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touches.Length > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    Vector2 pos = Input.GetTouch(0).position;

                    // Presses that start on the slider handle are ignored, so dragging the band
                    // gate is not read as a swipe.
                    if (!RectTransformUtility.RectangleContainsScreenPoint(bandGateSlider.handleRect, pos, Camera.main))
                    {
                        touchDownPosition = pos;
                        swipeStartTime = Time.time;
                    }
                }
            }

            if (touchDownPosition != Vector2.zero && Input.touches.Length > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Start minus end, so moving left gives a positive delta.
                    float deltaX = touchDownPosition.x - Input.GetTouch(0).position.x;
                    DetectSwipe(deltaX, Time.time - swipeStartTime);
                    touchDownPosition = Vector2.zero;
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {

                Vector2 pos = Input.mousePosition;

                if (!RectTransformUtility.RectangleContainsScreenPoint(bandGateSlider.handleRect, pos, Camera.main))
                {
                    touchDownPosition = pos;
                    swipeStartTime = Time.time;
                }
            }

            if (touchDownPosition != Vector2.zero && Input.GetMouseButtonUp(0))
            {
                float deltaX = touchDownPosition.x - Input.mousePosition.x;
                DetectSwipe(deltaX, Time.time - swipeStartTime);
                touchDownPosition = Vector2.zero;
            }
        }
    }

    private void DetectSwipe(float deltaX, float totalTime)
    {
        // Example: a press at x=300 released at x=250 after 0.4 seconds gives deltaX 50, above the
        // default 20, so Next runs; the same move over 2 seconds does nothing.
        if(totalTime < maxSwipeTimeSeconds)
        {
            if(deltaX > minSwipeDistance)
            {
                NextButtonPressed();
            }
            if(deltaX < -minSwipeDistance)
            {
                PrevButtonPressed();
            }
        }
    }

    void OnDisable()
    {
        TutorialManager.Remove(this);
    }

    void NextButtonPressed() {
        // At the last venue only a warning is logged, and the menu is redrawn either way.
        int index = venueList.IndexOf(toDisplay);
        if (index < venueList.Count - 1)
        {
            UISound.Click();

            toDisplay = venueList[index + 1];
            ResetBackground();
        } else
        {
            Debug.LogWarning("At end of list-top", this);
        }
        UpdateMenu();
    }

    private void ResetBackground()
    {
        background.sprite = toDisplay.GetBackgroundSprite();
    }

    void PrevButtonPressed() {
        int index = venueList.IndexOf(toDisplay);
        if (index > 0)
        {
            UISound.Click();
            toDisplay = venueList[index - 1];
            ResetBackground();
        }
        else
        {
            Debug.LogWarning("At end of list-bottom", this);

        }
        UpdateMenu();
    }

    void RefreshButtons()
    {
        // Hides Prev on the first venue and Next on the last, and shows each again elsewhere; with
        // a single venue both stay hidden.
        int index = venueList.IndexOf(toDisplay);
        if (index == 0)
        {
            PrevButton.gameObject.SetActive(false);
        }
        if (index == venueList.Count - 1)
        {
            NextButton.gameObject.SetActive(false);
        }
        if (!PrevButton.gameObject.activeInHierarchy && index != 0)
        {
            PrevButton.gameObject.SetActive(true);
        }
        if (!NextButton.gameObject.activeInHierarchy && index != venueList.Count - 1)
        {
            NextButton.gameObject.SetActive(true);
        }
    }

    void UpdateMenu() {

        if (toDisplay != null)
        {
            RefreshButtons();
            TitleText.text = toDisplay.Name;
            // Dollar amounts use two decimals and group separators from the current culture, for
            // example 1234.5 shows as $1,234.50 in English cultures.
            CostText.text = string.Format("${0:#,0.00}", toDisplay.cost);
            CapacityText.text = string.Format("{0:#,0}", toDisplay.capacity);
            TypeText.text = string.Format("{0}", toDisplay.type.Name);
            // P shows the fraction as a percentage, so 0.15 becomes 15.00 followed by the
            // culture's percent sign.
            MerchCutText.text = string.Format("{0:P}", toDisplay.merchCut);
            VenueTicketText.text = string.Format("${0:#,0.00}", toDisplay.venueGate);
            BandTicketText.text = string.Format("${0:#,0.00}", toDisplay.bandGate);
            PayoutText.text = string.Format("${0:#,0.00}", toDisplay.payout);
            TicketPriceText.text = string.Format("${0:#,0.00}", toDisplay.TicketPrice);


            // Old listeners are removed first so that setting the new venue's value writes nothing
            // back and listeners do not pile up. The range is set before the value so the value is
            // clamped into the new type's bounds.
            bandGateSlider.onValueChanged.RemoveAllListeners();
            bandGateSlider.minValue = toDisplay. type.MinBandGate;
            bandGateSlider.maxValue = toDisplay.type.MaxBandGate;
            bandGateSlider.value = toDisplay.bandGate;

            bandGateSlider.onValueChanged.AddListener((value)=>
            {
                // Dragging writes straight into the venue object and refreshes only the band
                // ticket and ticket price labels.
                toDisplay.bandGate = value;
                BandTicketText.text = string.Format("${0:#,0.00}", toDisplay.bandGate);
                TicketPriceText.text = string.Format("${0:#,0.00}", toDisplay.TicketPrice);
            });

            for (int i = 0; i < FlatPayoutOnly.Length; i++)
            {
                FlatPayoutOnly[i].SetActive(toDisplay.flatPayout);
            }

            for (int i = 0; i < GatePayoutOnly.Length; i++)
            {
                GatePayoutOnly[i].SetActive(!toDisplay.flatPayout);
            } 
              
            // Booking needs the current gear level to reach the venue type's minimum; the message
            // names the lowest gear type at that level.
            bool enoughGear = Player.Instance.gear.CurrentGear.GearLevel >= toDisplay.type.MinGearToBook;
            NotEnoughGearText.gameObject.SetActive(!enoughGear);
            if (!enoughGear)
            {
                GearType minimumGear = ScriptableSingleton<GearTypes>.Instance.GetMinimumGearForLevel(toDisplay.type.MinGearToBook);

                NotEnoughGearText.text = string.Format(Localization.Get(notEnoughGearKey), minimumGear.Name);
            }
                                

            // Town hype and fans are added together before the comparison. The fans message
            // appears only when gear is sufficient, so at most one of the two warnings is visible.
            bool enoughFans = (toDisplay.type.MinFansToBook <= toDisplay.town.GetHype() + toDisplay.town.Fans);
            NotEnoughFansText.gameObject.SetActive(!enoughFans && enoughGear);
            if (!enoughFans && enoughGear)
            {
                string formatString = Localization.Get(notEnoughFansKey);
                // Five transparent quads fill the format placeholder, reserving room inside the
                // sentence where the fans meter is placed.
                string quads = "<color=#00000000>" +
                               "<quad material=0 x=0 y=0 width=1 height=1/>" +
                               "<quad material=0 x=0 y=0 width=1 height=1/>" +
                               "<quad material=0 x=0 y=0 width=1 height=1/>" +
                               "<quad material=0 x=0 y=0 width=1 height=1/>" +
                               "<quad material=0 x=0 y=0 width=1 height=1/>" +
                               "</color>";


               
                NotEnoughFansText.text = string.Format(formatString, quads);
                
                // Points at the character just before the placeholder; a format such as "Need {0}
                // fans" gives index 4, the space.
                int index = formatString.IndexOf("{")-1;

                // Forces a layout pass so that cachedTextGenerator holds character positions for
                // the new text before they are read.
                Canvas.ForceUpdateCanvases();

                if (index < NotEnoughFansText.cachedTextGenerator.characterCount)
                {
                    NotEnoughFansMeterContainer.anchoredPosition = NotEnoughFansText.cachedTextGenerator.characters[index].cursorPos;
                }

                NotEnoughFansMeter.SetMeter(HypeMath.ToRating(toDisplay.type.MinFansToBook), 0, 1);
            }

                     
            AcceptButton.gameObject.SetActive(enoughGear && enoughFans);
        }
    }

    public void ShowVenuesInTown(Town town, Action<Venue> onVenueSelected)
    {
        // A null town logs an error and leaves the list, the callback and the canvas stack
        // untouched.
        if (town == null)
        {
            Debug.LogError("Cannot show venue list: null town");
            return;
        }


        this.onVenueSelected = onVenueSelected;

        // A fresh list is generated on each call, and the first venue is shown, so the generator
        // is expected to return at least one venue.
        venueList = VenueGenerator.GenerateVenues(town);
        toDisplay = venueList[0];
        CanvasStack.Push(GetComponent<Canvas>(), false);
        UpdateMenu();
        
    }

    public void Exit() {
        UISound.Click();
        CanvasStack.Pop();
    }
}
