/*
 * Makes the scrollbar invisible while its size is exactly 0 or 1, and restores the saved colours
 * once the size falls in between.
 */
using UnityEngine;
using UnityEngine.UI;

public class HideUnneededScrollBar : MonoBehaviour {

	public Scrollbar scrollbar;
	public Image background;
	public Image handle;
	public RectTransform contents;

	Color backgroundColor;
	Color handleColor;
	/// <summary>
	/// Stops the clear colours from being saved over the real ones on later frames.
	/// </summary>
	bool hidden = false;

	void Update () {
		if (!hidden && (scrollbar.size == 0f || scrollbar.size == 1f)) {
				hidden = true;
				backgroundColor = background.color;
				handleColor = handle.color;

				background.color = Color.clear;
				handle.color = Color.clear;
		} else if (hidden && scrollbar.size > 0f && scrollbar.size < 1f) {
				hidden = false;
				background.color = backgroundColor;
				handle.color = handleColor;
		}
	}
}
