/*
 * Turns a button into an on/off switch for one graph line, swapping the image between two sprites
 * and invoking a callback for each direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GraphLineToggle : MonoBehaviour {
	
	public Image imageToToggle;
	public Button ToggleElement;
	public Sprite OnSprite;
	public Sprite OffSprite;
	public Text text;
    public Action ToggleActionOn;
    public Action ToggleActionOff;
	public bool On = true;

	void Awake(){
		ToggleElement.onClick.AddListener(OnToggled);
	}

	void UpdateSprite(){
		if(On){
			imageToToggle.sprite = OnSprite;
		}else{
			imageToToggle.sprite = OffSprite;
		}
	}

	public void SetColor(Color color){
		imageToToggle.color = color;
		text.color = color;
	}

	private void OnToggled(){
		// On is flipped before the callback runs, so a callback that reads On sees the new state;
		// the sprite is updated only after the callback returns.
		if(On){
			On = false;
            if(ToggleActionOff != null)
                ToggleActionOff();
		}else{
			On = true;
            if (ToggleActionOn != null)
                ToggleActionOn();
		}
		UpdateSprite();
	}

    public void SetActions(Action action)
    {
        ToggleActionOn = ToggleActionOff = action;
    }
}
