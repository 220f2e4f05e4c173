/*
 * Shares an achievement through the Android Facebook share dialog. The constructor initialises the
 * plugin and subscribes to the session-opened and reauthorization events. PostAchievement then
 * builds the link, name and caption fields, taking the caption from the achievement's display
 * string.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FacebookSharer 
{
	Achievement achievement;
	public FacebookSharer()
	{
		FacebookAndroid.init(true);
		FacebookManager.sessionOpenedEvent += SessionOpened;
		FacebookManager.reauthorizationSucceededEvent += ReauthorizationSucceeded;

	}

	public void PostAchievement(Achievement a)
	{
		// The achievement stays in a field after the call, but only the caption below reads it.
		achievement = a;

		Dictionary<string, object> data = new Dictionary<string, object>{
			{ "link", "http://www.rhythmgame.example/" },
			{ "name", ("I just unlocked an achievement in Music Mogul!") },
			{ "caption", (achievement.DisplayString) }
		};

		FacebookAndroid.showFacebookShareDialog( data );
	}

	public void SessionOpened()
	{
		Debug.Log( "Facebook session opened" );
    }
    
    public void LoginFailed(P31Error error)
    {
        Debug.Log("Login failed");
        Debug.Log(error);
    }
	
    public void ReauthorizationSucceeded()
    {

    }
}
