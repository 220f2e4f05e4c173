/*
 * Advances game time one week per tick and stores the week number and the GameEndContinue flag in
 * the profile. AdvanceTime starts a tick that runs the PreTick, Tick and LateTick handlers from an
 * enumerator kept in a static field. A handler that returns true pauses the tick, and
 * ContinueAdvanceTime resumes it at the next handler. When the enumerator finishes, GameEnd may
 * take the completion callback; otherwise the callback runs here. Save writes made during a tick
 * are batched and flushed when it ends.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using MiniJSON;

public class Calendar : IProfileData
{
	/// <summary>
	/// Returning true pauses the tick after this handler, until ContinueAdvanceTime is called.
	/// </summary>
	public delegate bool TickHandler(Calendar c);
	public event TickHandler PreTick;
	public event TickHandler Tick;
	public event TickHandler LateTick;
	public event Action OnWeekChanged;

	public static Calendar Instance { get { return Player.Instance.calendar; } }

	/// <summary>
	/// A call made while a tick is paused only logs a warning, and its callback is dropped.
	/// </summary>
	public static void AdvanceTime(Action doAfterTick)
	{
		if (!TickProcessingInProgress)
		{
			onTickComplete = doAfterTick;

			ProcessTick();
		}
		else
		{
			Debug.LogWarning("Tried to advance time while a tick is already in progress");
		}
	}

	public static void ContinueAdvanceTime()
	{
		if (TickProcessingInProgress)
		{
			Debug.Log("Continuing time");

			ProcessTick();
		}
		else
		{
			Debug.LogWarning("Tried to continue time advance while a tick was not in progress");
		}
	}

	private static bool TickProcessingInProgress
	{
		//processingTick is only set while the processor is waiting in the middle of a tick
		//if it has completed all ticks, it resets to null
		get { return processingTick != null; }
	}

	private static IEnumerator processingTick;
	private static Action onTickComplete;

	public string SaveDataKey
	{
		get
		{
			return "Calendar";
		}
	}

	private int week;
	public int Week
	{
		get { return week; }
		set
		{
			week = value;
			if (OnWeekChanged != null)
			{
				OnWeekChanged();
			}
		}
	}

	public bool IsStartOfMonth
	{
		// Week 0, 4 and 8 count as month starts; week 9 does not.
		get { return week % 4 == 0; }
	}

	private string WeekKey = "Week";

	public object CollectSaveData()
	{
		var dict = new Dictionary<string, object>();
		dict.Add(WeekKey, week);
		dict.Add(GameEndContinueKey, GameEndContinue);
		return dict;
	}
	//In previous version, this was an int
	public void ReadSaveData(object jsonObject)
	{
		// A bare number is read as the week alone, and GameEndContinue keeps its current value.
		if (jsonObject is Int64)
		{
			Week = Json.Int32(jsonObject);
		}
		else
		{
			var dict = jsonObject as Dictionary<string, object>;
			Week = Json.Int32(dict[WeekKey]);

			GameEndContinue = (bool)dict[GameEndContinueKey];
		}
	}

	public Calendar ()
	{
		ProfileManager.AddProfileData(this);
	}

	public bool GameEndContinue = false;
	private string GameEndContinueKey ="GameEndContinue";

	public void ResetProfileData()
	{
		Week = 0;
		GameEndContinue = false;
		// A new profile starts with no end pending.
		GameEnd.TriggerEndGameWithCondition(null);

		// Clears static tick state so a paused tick from the previous profile is not resumed.
		processingTick = null;
		onTickComplete = null;

	}

	private static void ProcessTick()
	{
		if (processingTick == null)
		{
			processingTick = Instance.TickProcessor();
		}

		try
		{
			if (processingTick.MoveNext())
			{
				//not done yet, this enumerator will be stored in the static
			}
			else
			{
				//reset so subsequent ticks can continue
				processingTick = null;
				// Game-end checks are skipped once GameEndContinue is set; when GameEnd takes
				// over, it receives the callback instead of the callback running here.
				bool handedToGameEnd = !Instance.GameEndContinue && GameEnd.CheckForGameEnd(onTickComplete);

				if (!handedToGameEnd)
				{
					// The static field is cleared before the call, so a callback that calls
					// AdvanceTime starts a fresh tick.
					var tempcallback = onTickComplete;
					onTickComplete = null;
					tempcallback();
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
	}

	private IEnumerator TickProcessor()
	{
		//catches writes and saves them after all are complete
		ProfileManager.PushSaveBatch();

		if (PreTick != null)
		{
			foreach (TickHandler handler in PreTick.GetInvocationList())
			{
				if (handler(this))
				{
					yield return 0;
				}
			}
		}

		// The week is incremented between PreTick and Tick, so Tick and LateTick handlers see the
		// new week.
		Week++;

		if (Tick != null)
		{
			foreach (TickHandler handler in Tick.GetInvocationList())
			{
				if (handler(this))
				{
					yield return 0;
				}
			}
		}

		if (LateTick != null)
		{
			foreach (TickHandler handler in LateTick.GetInvocationList())
			{
				if (handler(this))
				{
					yield return 0;
				}
			}
		}

		ProfileManager.Save();
		ProfileManager.PopSaveBatch();
	}
}
