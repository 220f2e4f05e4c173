/*
 * Lets the player pick a hometown on a map, first for free at game start and later as a paid move.
 * Awake builds the map panel from a prefab, and OnEnable routes town clicks to SelectTown. Show
 * pushes the canvas and either shows the welcome message or, in the move mode set by
 * SelectNewHometown, gives the map a back button whose cancel returns to the main canvases.
 * Confirming pops this canvas, sets the hometown, pushes the main screen and saves.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class HomeTownSelectionPanel : MonoBehaviour {
    public Transform MapPanelParent;
    public GameObject MapPanelPrefab;

    public Canvas canvas;
    public Canvas MainScreen;
    public GameObject TopBar;

    public WelcomePanel welcomeMessage;

    /// <summary>
    /// True only between SelectNewHometown and a confirm or cancel; it decides between the free
    /// first choice and a paid move.
    /// </summary>
    private bool isSelectingNewHometown = false;    

    private Town selectedTown;
    private MapPanel mapPanel;

    void Awake() {
        InstantiateMapPanel();
    }

    void OnEnable() {
        mapPanel.townAction = new MapPanel.TownClickCallback(SelectTown);
    }

    public void Show(){       
        CanvasStack.Push(canvas);
        if (!isSelectingNewHometown) {
            welcomeMessage.Show();
        } else {
            mapPanel.isSelectingNewHometown = isSelectingNewHometown;
            mapPanel.UseInternalBackToMapButton = isSelectingNewHometown;

            mapPanel.ShowInternalBackButton();
            mapPanel.CancelHometownCallback = CancelHomeTownSelection;
        }
    }

    public void SelectNewHometown() {
        isSelectingNewHometown = true;
        Show();
    }

    private void InstantiateMapPanel() {
        GameObject mapPanelObject = Instantiate(MapPanelPrefab);
        mapPanelObject.transform.SetParent(MapPanelParent, false);

        RectTransform rect = mapPanelObject.GetComponent<RectTransform>();
        // Placed first among siblings so it draws beneath the panel's other children.
        rect.SetAsFirstSibling();

        mapPanel = mapPanelObject.GetComponent<MapPanel>();
        mapPanel.UseInternalBackToMapButton = true;
        mapPanel.ShowHypeMeter = false;
    }

    private void ConfirmHomeTown() {
        mapPanel.isSelectingNewHometown = false;
        mapPanel.BackToMap();

        // Pops before pushing the main screen, so that screen becomes the top canvas.
        CanvasStack.Pop();
        // PushSaveBatch and PopSaveBatch bracket the hometown setup, the canvas push and the save,
        // and must stay paired.
        ProfileManager.PushSaveBatch();

        Player.Instance.map.SetupAsHomeTown(selectedTown);

        PushMainCanvases();

        ProfileManager.Save();

        ProfileManager.PopSaveBatch();

        isSelectingNewHometown = false;
    }

    public void CancelHomeTownSelection() {
        isSelectingNewHometown = false;
        mapPanel.isSelectingNewHometown = false;
        PushMainCanvases();
    }

    public void PushMainCanvases(){
        if (MainScreen != null) {
            CanvasStack.Push (MainScreen);
        }
        if (TopBar != null) {
            TopBar.gameObject.SetActive(true);
        }
    }

    public void SelectTown(Town town, TownButton button) {
            if(town.IsHomeTown){
                string message = string.Format("Your hometown is already {0}.", town.Name);
                InformationPanel.Instance.Notice(message, null);
            }else{
            selectedTown = town;
            // The first choice costs nothing; a move costs the travel cost truncated to whole
            // dollars, so 149.9 becomes 149.
            int changeCost = isSelectingNewHometown ? (int)CalculateCostToMove(selectedTown, Player.Instance.map.HomeTown) : 0;
            // Cash must exceed the cost strictly, so a first choice with zero cash, or a move with
            // cash equal to the cost, is refused.
            if (Player.Instance.bank.Cash > changeCost) {
                string info = string.Empty;
                if (isSelectingNewHometown) {
                    info = string.Format("Would you like change your hometown to {0}? This will cost ${1}", town.Name, changeCost);
                } else {
                    info = string.Format("Would you like {0} as a hometown?", town.Name);
                }

                // The cost is taken only when the player confirms.
                ConfirmationPanel.Instance.Notice(info, () => {
                    if (isSelectingNewHometown && !Player.Instance.bank.TryAdjustBalance(-changeCost, BalanceChange.ChangeCause.MovingHometown)) {
                        Debug.LogError("Unable to pay for moving hometown but moved anyway.");
                    }
                    ConfirmHomeTown();
                }, null);
            } else {
                string balanceErrorString = string.Format("You don't have enough money to move! The total cost is ${0}", changeCost);
                InformationPanel.Instance.Notice(balanceErrorString, null);
            }
        }
    }

    /// <summary>
    /// Creates a new Tour only to use its travel cost between the two towns.
    /// </summary>
    public float CalculateCostToMove(Town oldTown, Town newTown) {
        Tour tour = new Tour();
        return tour.TravelCostBetweenTowns(oldTown, newTown);
    }
    void Update(){
        if (Input.GetKeyDown (KeyCode.Escape)) {
            if (CanvasStack.Peek () == GetComponent<Canvas> ()) {
                UISound.Click ();
                // Escape first backs out of a zoomed province; otherwise it pops this canvas and
                // returns to the start menu.
                if (mapPanel.provinceZoom.provincePanel.activeInHierarchy) {
                    mapPanel.BackToMap ();
                } else {
                    CanvasStack.Pop ();
                    UIManager.Instance.startMenu.Show ();
                }
            }
        }
    }
}
