using UnityEngine;

public class Cheats : MonoBehaviour 
{
	#region Inspector
	public MiniGameTimedEventManager manager;
	#endregion
	
	private System.Action OnRhythmGameComplete;
	public bool cheats = false;
	
	#region MonoBehavior
	private void Update () 
	{
	}
	

    
	/// <summary>
	/// Finalizes the game and forces a perfect result by setting Accuracy and PerformanceRating to
	/// 1 in the manager's summary, hands on the game's completion, then clears OnCompletedGame so
	/// that handler is not raised again when the song ends.
	/// </summary>
	public void CheatFinalizeGame()
	{
		manager.FinalizeRhythmGame();
		OnRhythmGameComplete = manager.OnCompletedGame;
		RhythmGameSummary summary = manager.rhythmGameSummary;
		summary.Accuracy = 1f;
		summary.PerformanceRating = 1f;

		// The summary is written back because it may be a struct copy, and changes to a copy would
		// otherwise be lost.
		manager.rhythmGameSummary = summary;
		if (OnRhythmGameComplete != null) {
			OnRhythmGameComplete ();
		}

		manager.OnCompletedGame = null;
	}
	#endregion
}
