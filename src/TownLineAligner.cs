/*
 * Draws an Image as a line from a town pin to the nearest tail tip of the town's label bubble,
 * sizing and rotating it every frame, in edit mode too. On enable it picks the nearest tail and
 * decides once whether the gap is wide enough to draw. In the editor both steps repeat each frame.
 * The line length is converted to the canvas reference resolution when a CanvasScaler is found.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TownLineAligner : MonoBehaviour
{
    public RectTransform townPin;
    public RectTransform rectTransform;
    public float lineWidth = 15f;

    public MultiTailController townBubble;

    public CanvasScaler referenceResolution;

    private bool shouldDrawTownLine;

    private bool ShouldDrawTownLine
    {
        get
        {
            // The x coordinate is scaled by the safe-area aspect so viewport distances count
            // equally in both directions; 1920 by 1080 gives a factor of about 1.78.
            float conversionFactor = (float)Screenx.safeWidth / (float)Screenx.safeHeight;
            Vector2 pinPosition = Camera.main.WorldToViewportPoint(townPin.position);
            pinPosition.x *= conversionFactor;
            Vector2 bubblePosition = Camera.main.WorldToViewportPoint(townBubble.ActiveTail.TipPosition);
            bubblePosition.x *= conversionFactor;
            float distance = Vector2.Distance(pinPosition, bubblePosition);

            // Pin and tail closer than 0.06 viewport heights get no line.
            return distance >= 0.06f;
        }
    }

    private void EnsureScaleAndPositioningIsCorrect()
    {
        rectTransform.localScale = Vector3.one;
        // The line is anchored where the pin is anchored.
        rectTransform.anchorMax = rectTransform.anchorMin = townPin.anchorMin;
    }

    /// <summary>
    /// Looks up the CanvasScaler on this Image's canvas when none is assigned.
    /// </summary>
    private void GetReferenceResolution()
    {  
        Image image = this.gameObject.GetComponent<Image>();
        if (image.canvas != null)
            referenceResolution = image.canvas.GetComponent<CanvasScaler>();
        else
            Debug.Log("Missing Image Canvas");
    }

    void OnEnable()
    {
        // Decided once on enable, from the best tail; outside the editor the choice is not checked
        // again while the component stays enabled.
        UpdateBestTail();
        shouldDrawTownLine = ShouldDrawTownLine;
        GetComponent<Image>().enabled = shouldDrawTownLine;
    }

    void Update()
    {
        if (Application.isEditor)
        {
            UpdateBestTail();
            shouldDrawTownLine = ShouldDrawTownLine;
        }

        UpdateTownLine();
    }

    void UpdateTownLine()
    {
        if(!shouldDrawTownLine)
        {
            GetComponent<Image>().enabled = false;
            return;
        }

        GetComponent<Image>().enabled = true;

        if (referenceResolution == null)
            GetReferenceResolution();

        EnsureScaleAndPositioningIsCorrect();
        // The nearest tail is chosen again before the tip position is read.
        UpdateBestTail();


        Vector2 pinPosition = Camera.main.WorldToScreenPoint(townPin.position);
        Vector2 bubblePosition = Camera.main.WorldToScreenPoint(townBubble.ActiveTail.TipPosition);

        Vector2 fromPinToTail = bubblePosition - pinPosition;

        if(referenceResolution != null)
        {
            //reference target resolution
            float referenceWidth = referenceResolution.referenceResolution.x;
            float referenceHeight = referenceResolution.referenceResolution.y;
            Vector2 referenceAspectRatio = new Vector2(referenceWidth, referenceHeight);
            float referenceRatio = referenceAspectRatio.x / referenceAspectRatio.y;
            //varying device aspects
            Camera cameraRef = Camera.main;
            float renderingAspect = (float)cameraRef.pixelWidth / cameraRef.pixelHeight; //w:h

            Vector2 translateScreenPointsToReferenceResolution = fromPinToTail;

            // The steps below turn pixels into screen fractions and then into reference units. For
            // a 1920 by 1080 screen and reference, (960, 540) maps x to 0.5 × 1920 = 960, and y to
            // 0.5 ÷ 1.78 × 1080 × 1.78 = 540.
            translateScreenPointsToReferenceResolution.x /= cameraRef.pixelWidth;
            translateScreenPointsToReferenceResolution.y /= cameraRef.pixelHeight;
            translateScreenPointsToReferenceResolution.y /= renderingAspect;
            translateScreenPointsToReferenceResolution.x *= referenceWidth;
            translateScreenPointsToReferenceResolution.y *= (referenceHeight * referenceRatio);

            float lineLength = translateScreenPointsToReferenceResolution.magnitude;
            rectTransform.sizeDelta = new Vector2(lineLength, lineWidth);
        }
        else
        {
            // Without a scaler, the raw pixel length is used.
            rectTransform.sizeDelta = new Vector2(fromPinToTail.magnitude, lineWidth);
        }


        fromPinToTail = fromPinToTail.normalized;
        // Angle in degrees from the +x axis, so the line points from the pin to the tail; a
        // straight-up vector gives 90.
        float zAngle = Mathf.Atan2(fromPinToTail.y, fromPinToTail.x) * Mathf.Rad2Deg;

        rectTransform.localEulerAngles = new Vector3(0f, 0f, zAngle);
    }

    public void UpdateBestTail()
    {
        // Without a bubble, ActiveTail is left as it is.
        if (townBubble == null)
            return;

        LabelTail bestTail = null;
        float bestDistance = float.MaxValue;

        foreach(LabelTail tail in townBubble.Tails)
        {
            // Uses world-space distance; the strict comparison keeps the earlier tail on ties.
            float distanceFromTail = Vector3.Distance(townPin.position, tail.TipPosition);

            if (distanceFromTail < bestDistance)
            {
                bestTail = tail;
                bestDistance = distanceFromTail;
            }
        }
        // With no tails, ActiveTail becomes null.
        townBubble.ActiveTail = bestTail;
    }

    void OnDrawGizmos()
    {
        if (townBubble == null || townPin == null)
            return;

        // Shows the line as a blue scene-view gizmo under the same distance rule.
        if(ShouldDrawTownLine)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(townPin.position, townBubble.ActiveTail.TipPosition);
        }
    }
}
