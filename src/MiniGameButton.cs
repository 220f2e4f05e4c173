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
		// tapEvent must already be assigned before Start runs, which MiniGameTapEvent.SetupButton
		// does.
		ButtonComponent.onClick.AddListener(tapEvent.ButtonTapped);
	}
}
