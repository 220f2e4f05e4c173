/*
 * Data for one beat the player must hit. ActionTime is the target moment in song seconds, and the
 * prompt appears Duration seconds earlier. Position reads the screen anchor from the named pattern
 * and slot on every access.
 */
using UnityEngine;

[System.Serializable]
public class MiniGameTimedEvent
{
    public static int IDS = 0;

	public float ActionTime;
	public float Duration;
	public int Id;

    public string PatternName;
    public int PatternIndex;

    public float StartTime {
        get {
            return ActionTime - Duration;
        }
    }

	public MiniGameTimedEvent(int id, float ActionTime, float VisibleDuration, string patternName, int patternIndex)
	{
		Id = id;
		Duration = VisibleDuration;
        this.ActionTime = ActionTime;
        this.PatternName = patternName;
        this.PatternIndex = patternIndex;
	}

    public Vector2 Position {
        get {
            return MiniGamePatternList.GetPattern(PatternName).GetPositionForEvent(PatternIndex);
        }
    }
}
