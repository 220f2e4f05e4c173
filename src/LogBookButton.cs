/*
 * Makes the attached button toggle the log book: it calls Show when the display's object is
 * inactive and Exit when it is active.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LogBookButton : MonoBehaviour {

	public LogDisplay LogBookDisplay;

	Button button;

	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(Pressed);
	}

	void Pressed()
	{
        if (!LogBookDisplay.gameObject.activeSelf)
        {
            LogBookDisplay.Show();
        }
        else
        {
            LogBookDisplay.Exit();
        }
			
	}

}
