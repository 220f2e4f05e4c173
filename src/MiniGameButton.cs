using UnityEngine;
using UnityEngine.UI;

public class MiniGameButton : MonoBehaviour
{
	public Button ButtonComponent;
	public Image Image;

	public MiniGameTapEvent tapEvent;

	// Use this for initialization
	void Start () 
	{
		ButtonComponent = GetComponent <Button> ();
		// tapEvent is read on each click, so MiniGameTapEvent.SetupButton may assign it after this
		// Start has run.
		ButtonComponent.onClick.AddListener(() => tapEvent.ButtonTapped());
	}
}
