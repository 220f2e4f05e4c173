/*
 * One draggable row of the reorderable list, showing a venue's town and name. When it is not being
 * dragged, it glides each frame toward the slot height its container assigns. On press it grows
 * and moves to the front. Each drag event moves it vertically by the pointer delta, converted to
 * canvas reference units, and then asks the container to resort. Its exit button removes it
 * through the container.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class ReorderableListElement : Selectable, IDragHandler
{
    public Venue VenueData;
    public Text CityName;
    public Text VenueType;
    public RectTransform ContainerPanel;
    public Button ExitButton;
    public float SelectSize = 1.1f;
    public CanvasScaler referenceResolution;
    public float TargetOffset;
    public ReorderableList Container;
    private RectTransform m_ElementPanel;
    /// <summary>
    /// Measured in anchored-position units per second, because it is multiplied by Time.deltaTime.
    /// </summary>
    public float seekSpeed = 500f;

    public Vector2 TargetAnchor { get { return new Vector2(0, TargetOffset); } }
    public bool BeingDragged { get; private set; }

    /// <summary>
    /// Looks up the RectTransform once and caches it for later calls.
    /// </summary>
    public RectTransform ElementPanel
    {
        get
        {
            if (m_ElementPanel == null)
            {
                m_ElementPanel = GetComponent<RectTransform>();
            }
            return m_ElementPanel;
        }
    }


    void Update()
    {
        // The canvas scaler is searched for on every frame until one is found, because Init may
        // leave it null.
        if (referenceResolution == null)
        {
            GetReferenceResolution();
        }
        if (!BeingDragged)
        {
            AnimateToTargetAnchor();
        }
    }

    private void GetReferenceResolution()
    {
        Image image = gameObject.GetComponent<Image>();
        if (image.canvas != null)
        {
            referenceResolution = image.canvas.GetComponent<CanvasScaler>();
        }
        else
        {
            Debug.Log("Missing Image Canvas");
        }
    }

    public void Init(Venue venueData, CanvasScaler referenceResolution = null)
    {
        ElementPanel.anchoredPosition = new Vector2(0.5f, TargetOffset);
        // Each call adds another listener to the exit button.
        ExitButton.onClick.AddListener(DestroyWithGrace);
        ElementPanel.localScale = Vector3.one;
        // The optional argument replaces any scaler already set; the list passes none, so Update
        // later finds one from the canvas.
        this.referenceResolution = referenceResolution;
        if (venueData != null)
        {
            VenueData = venueData;
            CityName.text = VenueData.town.Name;
            VenueType.text = VenueData.Name;
        }
        else
        {
            Debug.Log("no Venue data");
        }


    }

    /// <summary>
    /// Removal goes through the container, which also destroys this object; any exception, such as
    /// one from an unset container, is logged against this object rather than thrown.
    /// </summary>
    public void DestroyWithGrace()
    {
        try
        {
            Container.Remove(this);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e, gameObject);
        }
    }

    public void JumpToTargetAnchor()
    {
        ElementPanel.anchoredPosition = TargetAnchor;
    }

    void AnimateToTargetAnchor()
    {
        ElementPanel.anchoredPosition = Vector2.MoveTowards(ElementPanel.anchoredPosition, TargetAnchor, seekSpeed * Time.deltaTime);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        BeingDragged = true;
        ElementPanel.localScale = SelectSize * Vector3.one;
        // Becoming the last sibling draws the dragged row above the others.
        ElementPanel.SetAsLastSibling();
        base.OnPointerDown(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        BeingDragged = false;
        ElementPanel.localScale = Vector3.one;
        base.OnPointerUp(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Without a scaler, the raw screen-pixel delta is used.
        Vector2 scaledDelta = (referenceResolution != null) ? ScreenToReferenceSpace(eventData.delta, referenceResolution.referenceResolution) :
            eventData.delta;//if there is no reference resolution

        MoveBasedOnDelta(scaledDelta);                          
        Container.SortList();
    }

    private void MoveBasedOnDelta(Vector2 delta)
    {
        // Only the vertical part of the delta moves the row, so horizontal dragging is ignored.
        ElementPanel.anchoredPosition = ElementPanel.anchoredPosition + (Vector2.up * delta.y);
    }

    /// <summary>
    /// Scales each axis by reference size over screen size; with a reference height of 1080 on a
    /// screen 2160 pixels high, a 10-pixel drag becomes 5 units.
    /// </summary>
    private Vector2 ScreenToReferenceSpace(Vector2 input, Vector2 refRes)
    {
        float resYratio = refRes.y / Screen.currentResolution.height;
        float resXratio = refRes.x / Screen.currentResolution.width;
        input.x = input.x * resXratio;
        input.y = input.y * resYratio;
        return input;
    }
}
