/*
 * Song picker for the recording studio, used to practise songs for free or to record them for a
 * fee, depending on ThisContext. Awake builds one SongSelectInformationButton per available song
 * and links each to the others. A row's confirm calls PlaySong, which closes the flyout and opens
 * the rhythm game with PostSongAction as its callback. That callback records the single or grants
 * the practice achievement, then writes the post-song dialogue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordingStudioSongSelectPanel : FlyoutPanel
{

	/// <summary>
	/// ChooseDialogue fills {0} in the intro and return texts with the band name.
	/// </summary>
	public static string introDialogue = "recordingStudio_songSelect_introDialogue";
	public static string returnDialogue = "recordingStudio_songSelect_returnDialogue";
	public static string badSongDialogue = "recordingStudio_main_badTrackDialogue";
	public static string goodSongDialogue = "recordingStudio_main_goodTrackDialogue";
	public RhythmGameView rhythmGameView;
	public Button BackButton;

	public GameObject InfoPanelPrefab;
	
	public List<SongObject> SongList;
	public Dictionary<string, string> DialogueDictionary;
	public List<SongSelectInformationButton> SongInfos;
	public RectTransform ListParent;

	public bool Visited { get; private set; }

	public enum SelectionContext
	{
		practice,  
		record
	}

	public SelectionContext ThisContext;

	void Awake()
	{
		CreateList();
		RegisterButtons();
	}

	void OnEnable()
	{
		// Every row is refreshed each time the panel opens, so the shown recording cost follows
		// the current value.
		foreach (var item in SongInfos) {
			item.UpdateLabels();
		}
	}

	void RegisterButtons()
	{
		BackButton.onClick.AddListener(flyoutBase.BackButtonClicked);
	}


	void CreateList()
	{
		foreach (SongObject song in ScriptableSingleton<AvailableSongs>.Instance.Songs) {
			AddSongInfo(song);
		}
		for (int songInfoIndex = 0; songInfoIndex < SongInfos.Count; songInfoIndex++) {
			SongSelectInformationButton songInfo = SongInfos[songInfoIndex];
			// Each row gets a list of every other row, so opening one row's details can close the
			// rest. With three songs, each row has two siblings.
			songInfo.Siblings = new List<SongSelectInformationButton>();
			for (int siblingIndex = 0; siblingIndex < SongInfos.Count; siblingIndex++) {
				if (siblingIndex != songInfoIndex) {
					songInfo.Siblings.Add(SongInfos[siblingIndex]);
				}
			}

		}
	}

	public void PlaySong(SongObject SongToPlay)
	{
		// The two contexts exclude each other, so exactly one branch runs.
		if (ThisContext == SelectionContext.record) {
			PlaySongRecording(SongToPlay);
		}
		if (ThisContext == SelectionContext.practice) {
			PlaySongPractice(SongToPlay);
		}
	}

	public void PlaySongPractice(SongObject SongToPlay)
	{
		
		flyoutBase.ClosePanel();
		rhythmGameView.Show(SongToPlay, PostSongAction);
		Debug.Log("Context Is Practice");
	}


	public void PlaySongRecording(SongObject SongToPlay)
	{
		float amount = ScriptableSingleton<Promotion>.Instance.SongRecordingCost;
		BalanceChange.ChangeCause reason = BalanceChange.ChangeCause.SongRecording;
		// The cost is charged as a negative adjustment. If the bank refuses it, the panel stays
		// open and only a funds message appears.
		if (Player.Instance.bank.TryAdjustBalance(-amount, reason)) {
			flyoutBase.ClosePanel();
			rhythmGameView.Show(SongToPlay, PostSongAction);
		} else {
			Bank.ShowInsufficientFundsMessage(amount);
		}
	}

	public override void DoDialogue()
	{
		((LocationFlyout)flyoutBase).DialogueText.text = ChooseDialogue();
	}

	public void PostSongAction(RhythmGameSummary summary)
	{
		if (ThisContext == SelectionContext.record) {
			Player.Instance.studio.NewSingleRecorded(summary);
			Achievement ach = Player.Instance.achievementHandler.CheckFiveStarSingle(summary.PerformanceRating);
			if (ach != null) {
				AchievementPanel.Instance.DisplayAchievement(ach, null);
			}
		} else {
			Achievement ach = Player.Instance.achievementHandler.UnlockPracticeSong();
			if (ach != null) {
				AchievementPanel.Instance.DisplayAchievement(ach, null);
			}
		}
		DoPostSongDialogue(summary);
	}

	string ChooseDialogue()
	{
		string dialogue;
		// The intro text is used once per panel instance; after that, Visited switches every later
		// call to the return text.
		if (Visited) {
			
			if (ThisContext == SelectionContext.practice) {
				Debug.LogWarning("Do Dialogue here");
			}
			if (ThisContext == SelectionContext.record) {
				Debug.LogWarning("Do Dialogue here");
			} 
			dialogue = returnDialogue;
		} else {
			dialogue = introDialogue;
			Visited = true;
		}
		return string.Format(Localization.Get(dialogue), Player.Instance.GetBandNameWithDefaultName(string.Empty));
	}

	public void DoPostSongDialogue(RhythmGameSummary summary)
	{
		string dialogue;
		// A rating of exactly 0.5 counts as bad.
		if (summary.PerformanceRating > 0.5f) {
			dialogue = goodSongDialogue;
		} else {
			dialogue = badSongDialogue;
		}
		Player.Instance.achievementHandler.CheckNewAchievements();
		((LocationFlyout)flyoutBase).DialogueText.text = Localization.Get(dialogue);
	}
		
	void AddSongInfo(SongObject SongToDisplay)
	{
		GameObject spawnedObject = Instantiate(InfoPanelPrefab);
		spawnedObject.transform.SetParent(ListParent.transform, true);
		RectTransform thisRect = spawnedObject.GetComponent<RectTransform>();
		// The scale is reset after parenting with the world position kept, since keeping the world
		// position can change the row's local scale.
		thisRect.localScale = Vector3.one;
		SongSelectInformationButton infoPanel = spawnedObject.GetComponent<SongSelectInformationButton>();
		// Container must be set before Init, because Init calls UpdateLabels, which reads
		// Container.ThisContext.
		infoPanel.Container = this;
		infoPanel.Init(SongToDisplay);
		SongInfos.Add(infoPanel);
	}
}
