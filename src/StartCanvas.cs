/*
 * Rebuilds the canvas stack for the title screen, with the start canvas at the bottom and, only
 * the first time per run, the logo canvas on top. An Awake must have set instance first.
 */
using UnityEngine;

public class StartCanvas : MonoBehaviour {
	static StartCanvas instance = null;
	public Canvas startCanvas;
	public Canvas logoCanvas;
	public bool fullScreen;

	static bool logosShown;

	public static void ResetCanvasStack() {
		CanvasStack.Clear();
		CanvasStack.Push(instance.startCanvas, instance.fullScreen);
		if (!logosShown) {
			CanvasStack.Push(instance.logoCanvas, instance.fullScreen);
			logosShown = true;
		}
	}

	void Awake() {
		instance = this;
	}
}
