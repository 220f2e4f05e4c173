using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A question with confirm and cancel buttons, on its own canvas above the screen that asked it.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class ConfirmationPanel : MonoBehaviour
{
    public Text messageLabel;
    public Button confirmButton;
    public Button cancelButton;

    Action onConfirm;
    Action onCancel;

    /// <summary>
    /// Resolved through UIManager, so it needs a UIManager in the scene.
    /// </summary>
    public static ConfirmationPanel Instance
    {
        get { return UIManager.Instance.confirmationPanel; }
    }

    void Awake()
    {
        confirmButton.onClick.AddListener(() => Close(onConfirm));
        cancelButton.onClick.AddListener(() => Close(onCancel));
    }

    public void Notice(string message, Action onConfirm, Action onCancel)
    {
        this.onConfirm = onConfirm;
        this.onCancel = onCancel;
        messageLabel.text = message;
        CanvasStack.Push(GetComponent<Canvas>(), false);
    }

    /// <summary>
    /// Both callbacks are cleared before the chosen one runs, so it may open a new question.
    /// </summary>
    void Close(Action callback)
    {
        CanvasStack.Pop();
        onConfirm = null;
        onCancel = null;

        if (callback != null)
        {
            callback();
        }
    }
}
