/*
 * Base Unity component for flyout panels that exposes tutorial state through ITutorialInfo;
 * subclasses override the virtual members to supply tutorial content, dialogue and exit behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlyoutPanel : MonoBehaviour, ITutorialInfo {
	public bool tutorialSeen = false;
	public Flyout flyoutBase;

    			public string Title;

	public virtual bool HasTutorialContent { 
		get {
			return false;
		}
	}

	/// <summary>
	/// Defaults to the GameObject's name, so panels sharing a name share one key.
	/// </summary>
	public virtual string TutorialKey {
		get { 
			return gameObject.name; 
		}
	}

	public bool TutorialSeen {
		get {
			return tutorialSeen;
		}
		set {
			tutorialSeen = value;
		}
	}

	#region callbacks
	public void SetActive(bool value) {
		gameObject.SetActive(value);
	}

	public virtual void DoDialogue() {}

	public virtual void OnExit() {}
	#endregion
}
