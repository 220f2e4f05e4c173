/*
 * Drives a four-tab log book canvas. Awake fills Tabs from the four tab fields using the index
 * constants, wires each button to OpenTab, and opens the goals tab. OpenTab activates only the
 * chosen tab, brings its side panel to the front and recolours the title and underline. Show and
 * Exit push and pop the canvas on CanvasStack, and Escape closes it only when this canvas is on
 * top. While enabled, the component is registered with TutorialManager, keyed by its GameObject
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Canvas))]
public class LogDisplay : MonoBehaviour, ITutorialInfo {
    #region Tutorial code

    public bool HasTutorialContent {
        get { return true; }
    }

    public string TutorialKey {
        get { return this.gameObject.name; }
    }

    public bool TutorialSeen { get; set; }

    #endregion /Tutorial code

    /// <summary>
    /// These indices address Tabs, SidePanels, tabNames and tabColours alike. Those arrays must
    /// therefore follow the same order and hold at least four entries.
    /// </summary>
    const int GOALS_TAB = 0;
    const int TRANSACTION_TAB = 1;
    const int GRAPHS_TAB = 2;
    const int REPORTS_TAB = 3;

    private Canvas m_canvas;
    public Text TitleText;
    public Image Underline;
    public Button ExitButton;

    public GameObject[] Tabs;
    public Color[] tabColours;
    public string[] tabNames;

    public GameObject[] SidePanels;

    public GameObject GraphsTab;
    public GameObject TransactionTab;
    public GameObject GoalsTab;
    public GameObject ReportsTab;
    public Button GoalsTabButton;
    public Button TransactionTabButton;
    public Button GraphsTabButton;
    public Button ReportsTabButton;

    public AudioClip tabChangeSfx;

    private int activeTab;

    private void OnEnable() {
        TutorialManager.Push(this);
    }

    private void OnDisable() {
        TutorialManager.Remove(this);
    }

    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && CanvasStack.Peek() == GetComponent<Canvas>()) {
            Exit();
        }
    }

    public Canvas canvas {
        get {
            if (m_canvas == null) {
                m_canvas = GetComponent<Canvas>();
            }

            return m_canvas;
        }
    }

    public LogBook logBook {
        get { return Player.Instance.logBook; }
    }

    public void Show() {
        UISound.Play(tabChangeSfx);
        CanvasStack.Push(canvas, false);
    }

    public void Exit() {
        UISound.Play(tabChangeSfx);
        CanvasStack.Pop();
    }

    private void SetLabel(int tab) {
        TitleText.text = tabNames[tab];
        TitleText.color = tabColours[tab];
        Underline.color = tabColours[tab];
    }

    void Awake() {
        SetUpTabs();
        SetUpButtons();
        // activeTab starts at 0, which equals GOALS_TAB, so this first open plays no tab sound.
        OpenTab(GOALS_TAB);
    }

    private void SetUpTabs() {
        // Replaces any Tabs array set in the inspector; the order comes from the constants, not
        // from that array.
        Tabs = new GameObject[4];
        Tabs[GRAPHS_TAB] = GraphsTab;
        Tabs[TRANSACTION_TAB] = TransactionTab;
        Tabs[GOALS_TAB] = GoalsTab;
        Tabs[REPORTS_TAB] = ReportsTab;
    }

    private void SetUpButtons() {
        GoalsTabButton.onClick.AddListener(() => OpenTab(GOALS_TAB));
        TransactionTabButton.onClick.AddListener(() => OpenTab(TRANSACTION_TAB));
        GraphsTabButton.onClick.AddListener(() => OpenTab(GRAPHS_TAB));
        ReportsTabButton.onClick.AddListener(() => OpenTab(REPORTS_TAB));
        ExitButton.onClick.AddListener(Exit);
    }

    private void OpenTab(int tab) {
        if (tab != activeTab) {
            UISound.Play(this.tabChangeSfx);
        }

        this.activeTab = tab;
        for (int i = 0; i < Tabs.Length; i++) {
            if (i != tab) {
                Tabs[i].SetActive(false);
            }
            else {
                Tabs[i].SetActive(true);
            }
        }

        // Moving the panel to the last sibling position draws it on top of the other side panels.
        SidePanels[tab].transform.SetAsLastSibling();

        SetLabel(tab);
    }
}
