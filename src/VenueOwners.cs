using UnityEngine;

/// <summary>
/// Has no behaviour yet; nothing runs in Start or Update.
/// </summary>
public class VenueOwners : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
	}
}
