using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects a scene would hold, wires their fields, and keeps the scene-wide
/// objects (camera, UISound, CanvasStack, UIManager, TutorialManager, the start screen, the
/// Bootstrap) alive for the whole test run, as the game's singletons are.
/// </summary>
public static class TestScene
{
    public static GameObject Holder;
    public static UIManager UI;
    public static StartMenu StartMenu;
    public static StartCanvas StartCanvas;
    public static Canvas MainScreen;
    public static Canvas TopBar;
    public static Canvas Credits;
    public static ConsultantAvatars Avatars;
    public static List<Canvas> StackAfterStart;
    static bool built;

    /// <summary>
    /// Creates the object of component T (and its Canvas and GraphicRaycaster when T requires a
    /// Canvas), inactive, with every empty UI field wired to a new child object named after the
    /// field. Canvas fields get root canvases of their own. Activate the result after wiring the
    /// rest, so that Awake sees the fields set, as in a loaded scene.
    /// </summary>
    public static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        T component = typeof(T) == typeof(Canvas) ? (T)(Component)NewCanvasOn(go) : go.AddComponent<T>();
        if (component.GetComponent<Canvas>() != null && component.GetComponent<GraphicRaycaster>() == null)
        {
            go.AddComponent<GraphicRaycaster>();
        }
        Wire(component);
        return component;
    }

    /// <summary>A prefab: built under the inactive holder, so only its copies wake.</summary>
    public static T Prefab<T>(string name = null) where T : Component
    {
        T prefab = Make<T>(name, Holder.transform);
        prefab.gameObject.SetActive(true);
        return prefab;
    }

    public static T On<T>(this T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    public static Canvas NewCanvas(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        NewCanvasOn(go);
        go.AddComponent<GraphicRaycaster>();
        return go.GetComponent<Canvas>();
    }

    static Canvas NewCanvasOn(GameObject go)
    {
        return go.GetComponent<Canvas>() ?? go.AddComponent<Canvas>();
    }

    public static void Wire(Component component)
    {
        for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(component) as UnityEngine.Object != null)
                {
                    continue;
                }
                object value = Child(f.FieldType, f.Name, component.transform);
                if (value != null)
                {
                    f.SetValue(component, value);
                }
            }
        }
    }

    static object Child(Type type, string name, Transform parent)
    {
        if (type == typeof(Canvas))
        {
            return NewCanvas(name);
        }
        if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform)
            && type != typeof(Text) && type != typeof(Image) && type != typeof(Button) && type != typeof(InputField)
            && type != typeof(Slider) && type != typeof(Scrollbar) && type != typeof(ScrollRect) && type != typeof(AudioSource))
        {
            return null;
        }
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        if (type == typeof(GameObject))
        {
            return go;
        }
        if (type == typeof(Transform) || type == typeof(RectTransform))
        {
            return go.transform;
        }
        if (type == typeof(Button))
        {
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }
        return typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
    }

    public static string DataPath { get; private set; }

    /// <summary>
    /// Builds the scene-wide objects once and runs the Bootstrap's first frame; then, for each test,
    /// clears the save, resets the profile, hides the panels and leaves the start menu on the stack.
    /// </summary>
    public static void Start()
    {
        if (!built)
        {
            built = true;
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Holder = new GameObject("Prefabs");
            Holder.SetActive(false);

            new GameObject("Main Camera").AddComponent<Camera>();
            UISound sound = Make<UISound>();
            sound.defaultButtonClick = AudioClip.Create("click", 4410, 1, 44100, false);
            sound.On();
            Make<CanvasStack>().On();
            Make<TutorialManager>().On();
            Avatars = Make<ConsultantAvatars>("Consultant Avatars").On();

            UI = Make<UIManager>();
            UI.infoPanel = Make<InformationPanel>();
            UI.confirmationPanel = Make<ConfirmationPanel>();
            UI.tutorialContextPanel = Make<TutorialContextPanel>();
            UI.teachableMomentsPanel = Make<TeachableMomentsPanel>();
            UI.teachableMomentsPanel.tutPanel = UI.tutorialContextPanel;
            // The achievement panel is a canvas with one image per achievement kind.
            UI.achievementPanel = Make<AchievementPanel>();
            UI.achievementPanel.gameObject.AddComponent<Canvas>();
            UI.achievementPanel.gameObject.AddComponent<GraphicRaycaster>();
            UI.achievementPanel.achievementImages = new List<Sprite>(new Sprite[7]);
            UI.On();

            StartMenu = Make<StartMenu>();
            UI.startMenu = StartMenu;
            MainScreen = StartMenu.MainScreen;
            TopBar = StartMenu.TopBar;
            Credits = StartMenu.creditsScreen;
            UI.topBar = TopBar.gameObject;
            StartCanvas = Make<StartCanvas>();
            StartCanvas.startCanvas = StartMenu.GetComponent<Canvas>();
            StartCanvas.On();
            Make<Bootstrap>().On();
            EngineLoop.Step();
            StackAfterStart = Stack();
        }
        Fresh();
    }

    /// <summary>Back to the start menu with a new profile and no save file.</summary>
    public static void Fresh()
    {
        ProfileManager.ResetProfileData();
        ProfileManager.Clear();
        CanvasStack.Clear();
        TopBar.gameObject.SetActive(false);
        CanvasStack.Push(StartMenu.GetComponent<Canvas>(), true);
        EngineLoop.Step();
    }

    public static void Click(Button button)
    {
        button.onClick.Invoke();
        EngineLoop.Step();
    }

    public static void Press(KeyCode key)
    {
        Input.PressKey(key);
        EngineLoop.Step();
    }

    public static Canvas Top
    {
        get { return CanvasStack.Peek(); }
    }

    public static Town Town(string name)
    {
        return Player.Instance.map.GameMap.Find(t => t.Name == name);
    }

    /// <summary>The canvases on the stack, top first.</summary>
    public static List<Canvas> Stack()
    {
        object instance = typeof(CanvasStack).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        List<Canvas> canvases = new List<Canvas>();
        foreach (object record in (System.Collections.IList)typeof(CanvasStack).GetField("stack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(instance))
        {
            canvases.Insert(0, (Canvas)record.GetType().GetField("Canvas").GetValue(record));
        }
        return canvases;
    }
}
