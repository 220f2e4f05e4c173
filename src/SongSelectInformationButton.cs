/*
 * One song row in the studio picker. A toggle expands its details panel and collapses the other
 * rows, a back button collapses it, and confirm asks the Container panel to play the song.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SongSelectInformationButton : MonoBehaviour {

	public Button Confirm;
	public Button Back;
	public Button Toggle;
	public Text TitleText;
	public Text ArtistText;
	public Text CostText;
	public GameObject InfoPanel;
	SongObject SongToDisplay;
	public List<SongSelectInformationButton> Siblings;
	public RecordingStudioSongSelectPanel Container;

	void Awake()
	{
		RegisterButtons();
	}

	/// <summary>
	/// Container must already be set, since UpdateLabels reads its context.
	/// </summary>
	public void Init(SongObject ToDisplay)
	{
		SongToDisplay = ToDisplay;
		InfoPanel.SetActive(false);
		UpdateLabels();
	}

	void RegisterButtons()
	{
		Toggle.onClick.AddListener(ToggleMenu);
		Back.onClick.AddListener(BackButtonAction);
		Confirm.onClick.AddListener(ConfirmAction);
	}

	public void UpdateLabels()
	{
		TitleText.text = SongToDisplay.Title;
		ArtistText.text = SongToDisplay.Artist;
		// Practice is free, so the cost is hidden. Otherwise the cost shows in whole dollars, for
		// example Cost: $1,500.
		if (Container.ThisContext == RecordingStudioSongSelectPanel.SelectionContext.practice) {
			CostText.gameObject.SetActive(false);
		} else {
			CostText.gameObject.SetActive(true);
			CostText.text = string.Format("Cost: ${0:#,0}", ScriptableSingleton<Promotion>.Instance.SongRecordingCost);
		}
	}

	void ToggleMenu()
	{
		UISound.Click();
		if (InfoPanel.activeSelf) {
			HideInfo();
		} else {
			InfoPanel.SetActive(true);
			// Opening one row hides its siblings, so at most one details panel is open.
			HideSiblings();
		}
	}
		
	void HideSiblings()
	{
		if (Siblings != null) {
			foreach (var item in Siblings) {
				item.HideInfo();
			}
		} else {
			Debug.LogWarning("No Siblings");
		}

	}

	void HideInfo()
	{
		InfoPanel.SetActive(false);
	}

	void BackButtonAction()
	{
		UISound.Click();
		HideInfo();
	}

	void ConfirmAction()
	{
		UISound.Click();
		Container.PlaySong(SongToDisplay);
	}
}
