/*
 * Keeps a static stack of UI canvases so that only the top one takes input. Push activates a
 * canvas and enables its raycaster after disabling the previous top's raycaster; Pop deactivates
 * the top canvas and re-enables the raycaster of the one beneath. After each change, sorting
 * orders are reset to follow stack position, a blocker canvas is placed just under a top canvas
 * that is not full screen, and the static Changes event fires. Push, Pop, Clear and Peek all go
 * through the instance that Awake stores.
 */
using UnityEngine;
using System.Collections.Generic;

public class CanvasStack : MonoBehaviour {

    private static CanvasStack instance;
    private List<CanvasStackRecord> stack = new List<CanvasStackRecord>();
    public Canvas blocker;
    public delegate void ChangedCanvasHandler();
    public static event ChangedCanvasHandler Changes;

    class CanvasStackRecord {
        public Canvas Canvas;
        public bool FullScreen;

        public CanvasStackRecord() {
        }

        public CanvasStackRecord(Canvas canvas, bool fullScreen) {
            this.Canvas = canvas;
            this.FullScreen = fullScreen;
        }
    }
    private static void OnChanges() {
        if (Changes != null) {
            Changes();
        }
    }
    public static void Push(Canvas newCanvas, bool fullScreen = false) {
        Canvas topCanvas = Peek();

        if (topCanvas) {
            topCanvas.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = false;
        }

        newCanvas.gameObject.SetActive(true);
        newCanvas.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;

        instance.stack.Add(new CanvasStackRecord(newCanvas, fullScreen));
        instance.AdjustCanvasDepths();

        OnChanges();
    }

    /// <summary>
    /// Requires a non-empty stack: on an empty one, RemoveAt receives -1 and throws.
    /// </summary>
    public static void Pop() {
        Canvas topCanvas = Peek();

        if (topCanvas) {
            topCanvas.gameObject.SetActive(false);
        }

        instance.stack.RemoveAt(instance.stack.Count - 1);
        instance.AdjustCanvasDepths();

        Canvas newTopCanvas = Peek();

        if (newTopCanvas) {
            newTopCanvas.GetComponent<UnityEngine.UI.GraphicRaycaster>().enabled = true;
        }

        OnChanges();
    }

    public static void Clear() {
        while (instance.stack.Count > 0) {
            Pop();
        }
    }

    public static Canvas Peek() {
        if (instance.stack.Count > 0) {
            return instance.stack[instance.stack.Count - 1].Canvas;
        } else {
            return null;
        }
    }

    void Awake () {
        instance = this;
    }

    /// <summary>
    /// Example: with three canvases and a top that is not full screen, the loop gives orders 0, 1
    /// and 2, then the blocker takes 2 and the top is raised to 3, so the blocker covers everything
    /// except the top.
    /// </summary>
    void AdjustCanvasDepths() {
        for (int i = 0; i < stack.Count; ++i) {
            stack[i].Canvas.sortingOrder = i;
        }

        if(stack.Count > 0 && !stack[stack.Count - 1].FullScreen){
            blocker.gameObject.SetActive(true);
            blocker.sortingOrder = stack.Count - 1;
            stack[stack.Count - 1].Canvas.sortingOrder = stack.Count;
        }else{
            blocker.gameObject.SetActive(false);
        }
    }
}
