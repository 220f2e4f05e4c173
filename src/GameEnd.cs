/*
 * Holds one pending end condition shared by static methods: losses are queued by
 * TriggerEndGameWithCondition, and CheckForGameEnd shows the end screen and then clears that
 * condition.
 */
using UnityEngine;

public class GameEnd
{
	static GameEndCondition endCondition;
 	
	#region Static Methods
	// Continue checking for game end checks
	public static bool CheckForGameEnd(System.Action onCompleteAction)
	{
        // Victory is evaluated only when nothing is queued, so a queued loss beats a victory
        // reached at the same time.
        if (endCondition == null)
        {
            endCondition = GameEndCondition.GameEndConditionMet;
        }

		if(endCondition != null)
		{
			EndGame(onCompleteAction);
			return true;
		}
		else
			return false;
	}

	public static void TriggerEndGameWithCondition(GameEndCondition condition)
	{
		endCondition = condition;
	}


	#endregion

	#region Private Static Methods
	static void EndGame(System.Action onCompleteAction)
	{
		// Show Defeat / Thanks for Playing screen
		ShowEndGameScreen(endCondition, onCompleteAction);

		// Reset
		endCondition = null;
	}


	static void ShowEndGameScreen(GameEndCondition condition, System.Action onCompleteAction)
	{
		GameEndScreen gameEndScreen = UIManager.Instance.gameEndScreen;
		gameEndScreen.Show(condition, onCompleteAction);
	}
	#endregion
}
