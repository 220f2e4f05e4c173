/*
 * Offers a fixed "ProvinceZoom" tutorial by pushing itself onto TutorialManager while enabled and
 * removing itself when disabled; the seen and read flags are plain stored properties.
 */
using UnityEngine;

public class ProvinceZoomTutorial : MonoBehaviour, ITutorialInfo
{
    public bool HasTutorialContent
    {
        get
        {
            return true;
        }
    }

    public string TutorialKey
    {
        get
        {
            return "ProvinceZoom";
        }
    }

    public bool TutorialSeen { get; set; }

    public bool ReadMessage { get; set; }

    #region HoverActions

    public void OnEnable()
    {
        TutorialManager.Push(this);
    }

    public void OnDisable()
    {
        TutorialManager.Remove(this);
    }

    #endregion

}
