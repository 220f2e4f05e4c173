using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with an OK button, on its own canvas above the screen that asked for it.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class InformationPanel : MonoBehaviour
{
    public Text messageLabel;
    public Button okButton;

    Action onClose;

    /// <summary>
    /// Resolved through UIManager, so it needs a UIManager in the scene.
    /// </summary>
    public static InformationPanel Instance
    {
        get { return UIManager.Instance.infoPanel; }
    }

    void Awake()
    {
        okButton.onClick.AddListener(OkButtonPressed);
    }

    public void Notice(string message, Action onClose)
    {
        this.onClose = onClose;
        messageLabel.text = message;
        CanvasStack.Push(GetComponent<Canvas>(), false);
    }

    void OkButtonPressed()
    {
        CanvasStack.Pop();

        // Cleared before invoking, so a callback that opens a new notice keeps its own.
        if (onClose != null)
        {
            Action cache = onClose;
            onClose = null;
            cache();
        }
    }
}
