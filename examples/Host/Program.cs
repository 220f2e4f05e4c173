using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the host's part: builds the objects of the start screen as the scene holds them, lets the
/// engine stand-in run Bootstrap.Start and a few frames, and prints what the start screen shows.
/// </summary>
public static class Program
{
    /// <summary>
    /// Sets the active state before any component is added, so an inactive canvas's components get
    /// no Awake or OnEnable until something activates the object.
    /// </summary>
    static Canvas NewCanvas(string name, bool active)
    {
        GameObject o = new GameObject(name);
        o.SetActive(active);
        o.AddComponent<Canvas>();
        o.AddComponent<GraphicRaycaster>();
        return o.GetComponent<Canvas>();
    }

    static Button NewButton(string name, Transform parent)
    {
        GameObject o = new GameObject(name);
        o.transform.SetParent(parent, false);
        o.AddComponent<Image>();
        return o.AddComponent<Button>();
    }

    public static void Main()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("UISound").AddComponent<UISound>();
        new GameObject("Consultant Avatars").AddComponent<ConsultantAvatars>();

        // The stack object stays inactive while its blocker is assigned, and switching it on
        // afterwards is what wakes CanvasStack, so it wakes with the blocker already set.
        GameObject stack = new GameObject("CanvasStack");
        stack.SetActive(false);
        stack.AddComponent<CanvasStack>().blocker = NewCanvas("Blocker", false);
        stack.SetActive(true);

        new GameObject("UIManager").AddComponent<UIManager>();
        new GameObject("TutorialManager").AddComponent<TutorialManager>();

        Canvas startMenuCanvas = NewCanvas("Start Menu", false);
        StartMenu menu = startMenuCanvas.gameObject.AddComponent<StartMenu>();
        menu.NewGame = NewButton("New Game", menu.transform);
        menu.ContinueGame = NewButton("Continue", menu.transform);
        menu.CreditsButton = NewButton("Credits", menu.transform);
        // Reads UIManager.Instance only after the active UIManager object above has been created
        // and woken.
        UIManager.Instance.startMenu = menu;

        GameObject start = new GameObject("StartCanvas");
        start.SetActive(false);
        StartCanvas startCanvas = start.AddComponent<StartCanvas>();
        startCanvas.startCanvas = startMenuCanvas;
        startCanvas.logoCanvas = NewCanvas("Logos", false);
        startCanvas.fullScreen = true;
        start.SetActive(true);

        new GameObject("Bootstrap").AddComponent<Bootstrap>();

        // Ends early when a frame has called Application.Quit, which sets QuitRequested.
        for (int frame = 0; frame < 10 && !EngineLoop.QuitRequested; ++frame) {
            EngineLoop.Step();
        }

        Console.WriteLine("Canvas stack, top first:");
        Canvas top = CanvasStack.Peek();
        // Popping until Peek returns null prints the canvases top first and leaves the stack
        // empty.
        while (top != null) {
            Console.WriteLine("  " + top.name);
            CanvasStack.Pop();
            top = CanvasStack.Peek();
        }
        Console.WriteLine("Start menu buttons:");
        foreach (Button b in new Button[] { menu.NewGame, menu.ContinueGame, menu.CreditsButton }) {
            Console.WriteLine("  " + b.name + (b.gameObject.activeSelf ? ": shown" : ": hidden"));
        }
    }
}
