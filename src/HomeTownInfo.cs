/*
 * Shows the home town's name and fan count, and hides itself unless the main screen or venue
 * select canvas is on top of CanvasStack. Calling the static FansChanged redraws the labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomeTownInfo : MonoBehaviour 
{

	#region Event Area

	public static event System.Action fansChanged;

	#endregion

	#region Public Area
	public Text TownName;
	public Text TownFans;

	public Canvas MainScreenCanvas;
	public Canvas VenueSelectCanvas;
	#endregion

	#region Shortcut Properties

	Town HomeTown
	{
		get
		{
			return Player.Instance.map.HomeTown;
		}
	}
	#endregion

	#region Private Methods

	void OnScreenChange()
	{
		if(CanvasStack.Peek() != MainScreenCanvas && CanvasStack.Peek() != VenueSelectCanvas)
		{
			Hide();
		}
		else
		{
			Show ();
		}
	}


	void Hide()
	{
		gameObject.SetActive(false);
	}

	void Show()
	{
		gameObject.SetActive(true);
	}
	#endregion

	#region Event Invoker

	public static void FansChanged()
	{
		// Invoking an event with no subscribers would throw, so it is checked first.
		if(fansChanged != null)
			fansChanged();
	}
	#endregion

	#region Unity Methods

	void Awake()
	{
		// The subscription outlives Hide deactivating this object, so a later canvas change can
		// show it again.
		CanvasStack.Changes += new CanvasStack.ChangedCanvasHandler(OnScreenChange);
	}
	
	void Start()
	{
		Refresh();
		// Labels are filled once now, then on every fan change.
		fansChanged += Refresh;
	}

	void Refresh()
	{
		TownName.text = HomeTown.Name;
		TownFans.text = "Local Fans: " + HomeTown.Fans;

	}
	#endregion
}
