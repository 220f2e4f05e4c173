/*
 * On start, touches the Player singleton, sets the language, resets canvases.
 */
using UnityEngine;

public class Bootstrap : MonoBehaviour 
{
	// Use this for initialization
	private void Start () 
    {
		Player player = Player.Instance;
		Localization.language = "EnglishFinal";
		StartCanvas.ResetCanvasStack();
	}
    
    
}
