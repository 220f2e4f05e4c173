/*
 * Builds the home-town selection screens by hand and drives a new game through the welcome, the
 * consultant choice and the map to a home town, then checks moving home, the province zoom and a
 * map label's line. HomeTownScene is static. Its Build destroys what it built before, makes the
 * map prefab and each panel on its own canvas, wires them, and hands the selection panel to the
 * start menu. ToMap and NewGameWithHomeTown click through the flow, while Map and TownButton find
 * what the screen has spawned. Its fields are shared by every test, so each test calls Build after
 * TestScene.Start, or uses NewGameWithHomeTown, which calls Build.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The home-town selection screen as the scene holds it (welcome, consultant panel, the map with
/// its town buttons and one province), handed to the start menu. Each build replaces the last.
/// </summary>
public static class HomeTownScene
{
    /// <summary>
    /// Set by Build and read by the tests; they point only at the latest build.
    /// </summary>
    public static HomeTownSelectionPanel Panel;
    public static WelcomePanel Welcome;
    public static ChooseConsultantPanel Consultant;
    public static SelectHomeTownTutorialButton TutorialButton;
    /// <summary>
    /// Every root object Build creates, destroyed at the start of the next Build.
    /// </summary>
    static readonly List<GameObject> built = new List<GameObject>();

    public static HomeTownSelectionPanel Build()
    {
        // Removes the previous build so objects from an earlier test do not stay in the scene.
        built.ForEach(Object.Destroy);
        built.Clear();

        // The town button prefab gets a hype meter, and the map clones it for each town.
        TownButton townButton = TestScene.Prefab<TownButton>();
        townButton.hypeMeter = TestScene.Make<ImageMeter>("hypeMeter", townButton.transform).On();
        MapPanel map = TestScene.Prefab<MapPanel>();
        map.townButtonPrefab = townButton;
        // The province panel starts hidden, and the zoom tests expect it inactive until a province
        // is clicked.
        map.provinceZoom = TestScene.Make<ProvinceZoom>("provinceZoom", map.transform).On();
        map.provinceZoom.provincePanel.SetActive(false);
        map.provinceZoom.tutorial = map.provinceZoom.provincePanel.AddComponent<ProvinceZoomTutorial>();
        // One clickable province is enough for the zoom test.
        ProvinceIdentifier ontario = TestScene.Make<ProvinceIdentifier>("Ontario", map.transform).On();
        ontario.gameObject.AddComponent<Button>();
        // The global:: prefix is needed because inside this class the name Map refers to the Map
        // property, not to the type.
        ontario.name = global::Map.ProvinceNames.Ontario;
        ontario.scale = 2f;
        map.provinces = new[] { ontario };
        // Only the roots are kept, since destroying them takes their children too.
        built.Add(townButton.gameObject);
        built.Add(map.gameObject);

        // The selection panel gets its canvas, the map prefab it spawns, and the main screen and
        // top bar it returns to.
        Panel = OnCanvas<HomeTownSelectionPanel>("HomeTownSelection");
        Panel.canvas = Panel.GetComponent<Canvas>();
        Panel.MapPanelPrefab = map.gameObject;
        Panel.MainScreen = TestScene.MainScreen;
        Panel.TopBar = TestScene.TopBar.gameObject;
        // The consultant button is built as a child of the selection panel, so it shows on the map
        // screen.
        TutorialButton = TestScene.Make<SelectHomeTownTutorialButton>("Consultant", Panel.transform).On();
        TutorialButton.GetComponent<Button>().image = TutorialButton.gameObject.AddComponent<Image>();

        Consultant = OnCanvas<ChooseConsultantPanel>("ChooseConsultant");
        Consultant.canvas = Consultant.GetComponent<Canvas>();
        Consultant.ConsultantAvatars = TestScene.Avatars;
        Consultant.tutorialButton = TutorialButton;
        Welcome = OnCanvas<WelcomePanel>("Welcome");
        Welcome.canvas = Welcome.GetComponent<Canvas>();
        Welcome.chooseConsultantPanel = Consultant;
        Panel.welcomeMessage = Welcome;
        foreach (Component c in new Component[] { Panel, Consultant, Welcome })
        {
            TestScene.Wire(c);
        }
        foreach (Button b in new[] { Consultant.FemaleButton, Consultant.MaleButton, Consultant.RobotButton })
        {
            b.image = b.GetComponent<Image>();
        }
        // Handing the panel to the start menu is what lets New Game reach this screen.
        TestScene.StartMenu.homeTownSelectionPanel = Panel;
        return Panel;
    }

    static T OnCanvas<T>(string name) where T : Component
    {
        // Every panel sits on a new canvas registered in built. An existing T on that canvas is
        // reused; otherwise one is added.
        Canvas canvas = TestScene.NewCanvas(name);
        built.Add(canvas.gameObject);
        return canvas.GetComponent<T>() ?? canvas.gameObject.AddComponent<T>();
    }

    /// <summary>From the welcome message to the map: a band name, a consultant, the tutorial closed.</summary>
    public static void ToMap(string bandName = "The Testers")
    {
        TestScene.Click(Welcome.ContinueButton);
        Consultant.BandNameInputField.text = bandName;
        TestScene.Click(Consultant.FemaleButton);
        // Choosing the consultant opens the home-town lesson, and closing it leaves the map on
        // top.
        TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);
    }

    /// <summary>New Game, through the welcome and consultant panels, then the town picked and confirmed.</summary>
    public static void NewGameWithHomeTown(string town)
    {
        Build();
        TestScene.Click(TestScene.StartMenu.NewGame);
        ToMap();
        // Clicks the town on the full map, then confirms the question that follows.
        TestScene.Click(TownButton(town));
        TestScene.Click(TestScene.UI.confirmationPanel.confirmButton);
    }

    public static MapPanel Map
    {
        get
        {
            // Only the first child of the map parent is returned, which is the spawned map; the
            // result is null if none has been spawned.
            foreach (Transform t in Panel.MapPanelParent)
            {
                return t.GetComponent<MapPanel>();
            }
            return null;
        }
    }

    /// <summary>The button of the town on the map, or in the province zoom when zoomed is set.</summary>
    public static Button TownButton(string town, bool zoomed = false)
    {
        // Buttons under the chosen parent are matched by their label text. The first match wins,
        // and null means the town has no button there.
        Transform parent = zoomed ? Map.provinceZoom.townButtonParent : Map.townButtonParent;
        foreach (Transform t in parent)
        {
            TownButton b = t.GetComponent<TownButton>();
            if (b != null && b.nameLabel.text == town)
            {
                return b.button;
            }
        }
        return null;
    }
}

public class HomeTownTests
{
    [Fact]
    public void NewGameLeadsThroughWelcomeAndConsultantToAHomeTown()
    {
        TestScene.Start();
        HomeTownScene.Build();
        UIManager ui = TestScene.UI;
        TestScene.Click(TestScene.StartMenu.NewGame);
        Assert.Equal(HomeTownScene.Welcome.canvas, TestScene.Top);

        TestScene.Click(HomeTownScene.Welcome.ContinueButton);
        ChooseConsultantPanel consultant = HomeTownScene.Consultant;
        Assert.Equal(consultant.canvas, TestScene.Top);
        Assert.Equal("Name your band, then pick the consultant who will guide you.", consultant.ChooseConsultantText.text);
        // The band name field starts empty.
        Assert.Equal("", consultant.BandNameInputField.text);

        // With an empty band name the choice is refused with a notice, and OK returns to the
        // consultant panel.
        TestScene.Click(consultant.FemaleButton);
        Assert.Equal(ui.infoPanel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("Please enter a band name.", ui.infoPanel.messageLabel.text);
        TestScene.Click(ui.infoPanel.okButton);
        Assert.Equal(consultant.canvas, TestScene.Top);

        consultant.BandNameInputField.text = "The Testers";
        TestScene.Click(consultant.FemaleButton);
        // Choosing sets both the band name and the consultant, then raises the home-town lesson.
        Assert.Equal("The Testers", Player.Instance.BandName);
        Assert.Equal(Consultant.ConsultantType.Female, Player.Instance.consultant.type);
        Assert.Equal(ui.tutorialContextPanel.GetComponent<Canvas>(), TestScene.Top);
        Assert.Equal("CHOOSE YOUR HOME TOWN", ui.tutorialContextPanel.Title.text);
        TestScene.Click(ui.tutorialContextPanel.ExitButton);
        Assert.Equal(HomeTownScene.Panel.canvas, TestScene.Top);
        // On a first pick the map shows no back button.
        Assert.False(HomeTownScene.Map.backButton.gameObject.activeSelf);

        TestScene.Click(HomeTownScene.TownButton("Toronto"));
        Assert.Equal("Would you like Toronto as a hometown?", ui.confirmationPanel.messageLabel.text);
        TestScene.Click(ui.confirmationPanel.confirmButton);

        Town toronto = TestScene.Town("Toronto");
        Assert.Same(toronto, Player.Instance.map.HomeTown);
        // A new home town starts with 100 fans.
        Assert.Equal(100, toronto.Fans);
        // The stack holds only the main screen, and a profile now exists.
        Assert.Equal(new[] { TestScene.MainScreen }, TestScene.Stack());
        Assert.True(TestScene.TopBar.gameObject.activeSelf);
        Assert.True(ProfileManager.ProfileExists);

        // Built once and kept, as in the scene: it follows the canvas stack and the fans for good.
        HomeTownInfo info = TestScene.Make<HomeTownInfo>();
        info.MainScreenCanvas = TestScene.MainScreen;
        info.On();
        // One step lets the info panel read the home town before its labels are checked.
        EngineLoop.Step();
        Assert.Equal("Toronto", info.TownName.text);
        Assert.Equal("Local Fans: 100", info.TownFans.text);
        // Pushing another canvas hides the info panel, and popping it shows the panel again.
        CanvasStack.Push(ui.infoPanel.GetComponent<Canvas>());
        Assert.False(info.gameObject.activeSelf);
        CanvasStack.Pop();
        Assert.True(info.gameObject.activeSelf);
        // The fan label follows a changed count without another step.
        toronto.Fans = 150;
        Assert.Equal("Local Fans: 150", info.TownFans.text);
    }

    [Fact]
    public void ConsultantIsPickedByButtonOrEscapeOnlyWithABandName()
    {
        TestScene.Start();
        HomeTownScene.Build();
        TestScene.Click(TestScene.StartMenu.NewGame);
        TestScene.Click(HomeTownScene.Welcome.ContinueButton);
        ChooseConsultantPanel consultant = HomeTownScene.Consultant;

        // Escape picks the robot consultant, and like the buttons it first needs a band name.
        TestScene.Press(KeyCode.Escape);
        Assert.Equal("Please enter a band name.", TestScene.UI.infoPanel.messageLabel.text);
        TestScene.Click(TestScene.UI.infoPanel.okButton);
        consultant.BandNameInputField.text = "Robots";
        TestScene.Press(KeyCode.Escape);
        Assert.Equal(Consultant.ConsultantType.Robot, Player.Instance.consultant.type);
        Assert.Equal("Robots", Player.Instance.BandName);
        TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);

        // The tutorial button on the map opens the tutorial again; a later visit starts blank.
        TestScene.Click(HomeTownScene.TutorialButton.GetComponent<Button>());
        Assert.Equal(TestScene.UI.tutorialContextPanel.GetComponent<Canvas>(), TestScene.Top);
        TestScene.Click(TestScene.UI.tutorialContextPanel.ExitButton);
        // Show clears the band name field.
        consultant.Show();
        Assert.Equal("", consultant.BandNameInputField.text);
        consultant.BandNameInputField.text = "Men";
        TestScene.Click(consultant.MaleButton);
        Assert.Equal(Consultant.ConsultantType.Male, Player.Instance.consultant.type);
        Assert.Equal("Men", Player.Instance.BandName);
    }

    [Fact]
    public void ProvinceZoomPicksItsTownsAndEscapeLeavesZoomThenMap()
    {
        TestScene.Start();
        HomeTownScene.Build();
        TestScene.Click(TestScene.StartMenu.NewGame);
        HomeTownScene.ToMap();
        MapPanel map = HomeTownScene.Map;

        // Clicking the province opens its zoom, shows the back button and pushes the ProvinceZoom
        // tutorial.
        TestScene.Click(map.provinces[0].GetComponent<Button>());
        Assert.True(map.provinceZoom.provincePanel.activeSelf);
        Assert.True(map.backButton.gameObject.activeSelf);
        Assert.Equal("ProvinceZoom", TutorialManager.Peek().TutorialKey);
        // The zoomed list holds Ontario's towns only: Ottawa is there and Montreal is not.
        Assert.NotNull(HomeTownScene.TownButton("Ottawa", true));
        Assert.Null(HomeTownScene.TownButton("Montreal", true));

        // Escape first closes the zoom and leaves the map on top.
        TestScene.Press(KeyCode.Escape);
        Assert.False(map.provinceZoom.provincePanel.activeSelf);
        Assert.False(map.backButton.gameObject.activeSelf);
        Assert.Equal(HomeTownScene.Panel.canvas, TestScene.Top);

        TestScene.Click(map.provinces[0].GetComponent<Button>());
        // The back button closes the zoom the same way.
        TestScene.Click(map.backButton);
        Assert.False(map.provinceZoom.provincePanel.activeSelf);

        TestScene.Click(map.provinces[0].GetComponent<Button>());
        // A town picked in the zoom becomes home just like one picked on the full map, and the
        // zoom closes.
        TestScene.Click(HomeTownScene.TownButton("Ottawa", true));
        TestScene.Click(TestScene.UI.confirmationPanel.confirmButton);
        Assert.Same(TestScene.Town("Ottawa"), Player.Instance.map.HomeTown);
        Assert.False(map.provinceZoom.provincePanel.activeSelf);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);

        // Escape on the full map goes back to the start menu.
        TestScene.Fresh();
        TestScene.Click(TestScene.StartMenu.NewGame);
        HomeTownScene.ToMap();
        TestScene.Press(KeyCode.Escape);
        // Only the start menu's canvas remains.
        Assert.Equal(new[] { TestScene.StartMenu.GetComponent<Canvas>() }, TestScene.Stack());
    }

    [Fact]
    public void MovingHomeCostsTheTravelIsRefusedWithoutMoneyAndCanBeCancelled()
    {
        TestScene.Start();
        HomeTownScene.NewGameWithHomeTown("Toronto");
        UIManager ui = TestScene.UI;
        Bank bank = Player.Instance.bank;
        Town toronto = TestScene.Town("Toronto"), vancouver = TestScene.Town("Vancouver");
        // The move costs the travel from Vancouver to Toronto, cut to whole dollars, and the range
        // check gives the cash steps below their meaning.
        int cost = (int)new Tour().TravelCostBetweenTowns(vancouver, toronto);
        Assert.InRange(cost, 800, 900);

        // SelectNewHometown opens the map for a move, so the back button shows.
        HomeTownScene.Panel.SelectNewHometown();
        Assert.True(HomeTownScene.Map.backButton.gameObject.activeSelf);
        TestScene.Click(HomeTownScene.TownButton("Toronto"));
        // Picking the current home is refused with a notice.
        Assert.Equal("Your hometown is already Toronto.", ui.infoPanel.messageLabel.text);
        TestScene.Click(ui.infoPanel.okButton);

        // 1,000 − 500 = 500 is below the 800 to 900 cost, so the move is refused and nothing is
        // charged.
        bank.TryAdjustBalance(-500, BalanceChange.ChangeCause.Cheating);
        TestScene.Click(HomeTownScene.TownButton("Vancouver"));
        Assert.Equal("You don't have enough money to move! The total cost is $" + cost, ui.infoPanel.messageLabel.text);
        TestScene.Click(ui.infoPanel.okButton);
        Assert.Equal(500, bank.Cash);

        // 500 + 1,500 = 2,000, which covers the cost.
        bank.TryAdjustBalance(1500, BalanceChange.ChangeCause.Cheating);
        // An info panel built now must follow the move to the new home.
        HomeTownInfo info = TestScene.Make<HomeTownInfo>();
        info.MainScreenCanvas = TestScene.MainScreen;
        info.On();
        EngineLoop.Step();
        // Vancouver's count is set to 100 before the move and is still 100 after it.
        vancouver.Fans = 100;
        TestScene.Click(HomeTownScene.TownButton("Vancouver"));
        Assert.Equal("Would you like change your hometown to Vancouver? This will cost $" + cost, ui.confirmationPanel.messageLabel.text);
        // Cancel charges nothing and returns to the map.
        TestScene.Click(ui.confirmationPanel.cancelButton);
        Assert.Equal(2000, bank.Cash);
        Assert.Equal(HomeTownScene.Panel.canvas, TestScene.Top);

        TestScene.Click(HomeTownScene.TownButton("Vancouver"));
        TestScene.Click(ui.confirmationPanel.confirmButton);
        // Confirming charges 2,000 − cost, moves the home-town flag from Toronto to Vancouver and
        // returns to the main screen.
        Assert.Equal(2000 - cost, bank.Cash);
        Assert.Same(vancouver, Player.Instance.map.HomeTown);
        Assert.True(vancouver.IsHomeTown);
        Assert.False(toronto.IsHomeTown);
        Assert.Equal(100, vancouver.Fans);
        Assert.Equal("Vancouver", info.TownName.text);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        // A later pick (a new game) is a first pick again.
        Assert.False(HomeTownScene.Map.isSelectingNewHometown);
        Assert.False(HomeTownScene.Map.backButton.gameObject.activeSelf);

        // The map's back button cancels a move: the main screen comes back, nothing changes.
        HomeTownScene.Panel.SelectNewHometown();
        TestScene.Click(HomeTownScene.Map.backButton);
        Assert.Equal(TestScene.MainScreen, TestScene.Top);
        Assert.True(TestScene.TopBar.gameObject.activeSelf);
        Assert.Same(vancouver, Player.Instance.map.HomeTown);
        Assert.Equal(2000 - cost, bank.Cash);
        // The back button hides again once the move is dropped.
        Assert.False(HomeTownScene.Map.backButton.gameObject.activeSelf);
    }

    [Fact]
    public void ATownsLineRunsFromItsPinToTheNearestTailInReferenceUnits()
    {
        TestScene.Start();
        Canvas canvas = TestScene.NewCanvas("Map");
        // The line's length is measured in units of this scaler's reference resolution.
        canvas.gameObject.AddComponent<CanvasScaler>();
        TownLineAligner line = TestScene.Make<TownLineAligner>("Line", canvas.transform).On();
        line.gameObject.AddComponent<Image>();
        line.rectTransform = (RectTransform)line.transform;
        line.townBubble = TestScene.Make<MultiTailController>("Bubble", canvas.transform).On();
        line.townBubble.Tails = Enumerable.Range(0, 2).Select(i => TestScene.Make<LabelTail>("Tail", line.townBubble.transform).On()).ToArray();
        line.townBubble.Tails[0].transform.localPosition = new Vector3(0, 600, 0);
        // Tail 1 sits at 384, half of a 768-pixel height; in the 600-unit reference that is 384 ×
        // 600 / 768 = 300.
        line.townBubble.Tails[1].transform.localPosition = new Vector3(0, 384, 0);
        canvas.gameObject.SetActive(true);
        EngineLoop.Step();
        // The tail at 384 is the active one, the nearer of the two.
        Assert.Same(line.townBubble.Tails[1], line.townBubble.ActiveTail);
        // Half the 768-pixel height is 300 units of the 800x600 reference, at the screen's 4:3.
        Assert.Equal(300, line.rectTransform.sizeDelta.x, 2);
        // This test builds its canvas outside HomeTownScene, so it destroys it itself.
        Object.Destroy(canvas.gameObject);
    }
}
