/*
 * Holds scene references to the main UI panels behind a static accessor that is assigned in Awake.
 */
using UnityEngine;

public class UIManager : MonoBehaviour 
{
	private static UIManager instance;

	public RhythmGameView rhythmGameView;
	public GigResultPanel gigResultPanel;
    public PlayGigPanel playGigPanel;
	public GameEndScreen gameEndScreen;
	public GameObject topBar;
	public StartMenu startMenu;
	public InformationPanel infoPanel;
    public ConfirmationPanel confirmationPanel;
    public TeachableMomentsPanel teachableMomentsPanel;
    public TutorialContextPanel tutorialContextPanel;
    public AchievementPanel achievementPanel;
	
	public static UIManager Instance {
		get {
			// Unity's object test also treats a destroyed manager as missing; the error is logged,
			// but null is still returned.
			if(!instance) {
				Debug.LogError("No UIManager instance");
			}
			return instance;
		}
	}
	
	void Awake() {
		instance = this;
	}
}
