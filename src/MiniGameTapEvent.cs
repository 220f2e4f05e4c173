/*
 * One on-screen tap prompt for a MiniGameTimedEvent. On Start it anchors itself at its pattern
 * position and registers with its button. Each frame it takes number-key taps and removes itself
 * once the manager has marked it Success or Fail. If its window has passed instead, it reports a
 * miss to the manager. It also refreshes its sprite, alpha and timing ring. Grading and scoring
 * happen in the manager's ButtonTapped, which sets the flags this class reads.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameTapEvent : MonoBehaviour
{
    #region Debugging
        /// <summary>
        /// When true, every prompt taps itself as soon as song time passes its action time.
        /// </summary>
        private static bool DebugAutoAllPerfects = false;
    #endregion

	public MiniGameTimedEventManager Manager;

	public MiniGameTimedEvent Data;

	public Vector2 pos;

	public Text idText;

    public MiniGameButton button;
    public MiniGameTapEventTimingRing timingRing;

    public Sprite normalSprite;
    public Sprite onBeatSprite;

    public GameObject onTapEffect;

	public bool Success;
	public bool Fail;
	
	RectTransform trans;

    private bool OutOfTime ()
    {
        // The window opens at StartTime (ActionTime minus Duration) and closes
        // EventSuccessMaxDeltaTime after ActionTime.
        if (Manager.SongTime > Data.ActionTime + MiniGameTimedEventManager.EventSuccessMaxDeltaTime || Manager.SongTime < Data.StartTime) {
            return true;
        }
        return false;
    }

	// Use this for initialization
	void Start () 
	{
		SetUpUIElement ();
		//Set Button Location
        Success = Fail = false;
        SetupButton ();
	}

    void SetUpUIElement()
    {
        pos = Data.Position;
        trans = GetComponent<RectTransform>();
        if (trans == null) {
            Debug.LogError("TransForm Issues", this);
        }
        idText.text = string.Format("{0}", Data.PatternIndex + 1);
    }

    void SetupButton ()
    {
        SetButtonLocation();
        // Gives the button the prompt that its clicks are forwarded to.
        button.tapEvent = this;
    }

    public void ButtonTapped()
    {
        Manager.ButtonTapped(this);
    }

    void SetButtonLocation()
	{
        // Setting both anchors to pos, with a zero local position, places the prompt at that
        // fraction of its parent's rect.
        trans.localPosition = Vector2.zero;
        trans.anchorMin = pos;
        trans.anchorMax = pos;
	}

	// Update is called once per frame
	void Update () 
	{
        if (DebugAutoAllPerfects && !Success && Manager.SongTime > Data.ActionTime)
        {
            ButtonTapped();
        }

        // Number keys 1–4 act as taps, the same as clicking the button. Of the prompts on the panel
        // with the same number, only the one nearest its beat takes the key.
        if (Input.GetKeyDown((Data.PatternIndex + 1).ToString()) && NearestWithSameKey() == this)
        {
            ButtonTapped();
        }

		// A success spawns the tap effect before removal, a fail is removed without one, and only
		// an untapped prompt can take the miss path.
		if (Success) 
		{
            Instantiate(onTapEffect, transform.position, Quaternion.identity);
			Destroy(gameObject);
		}
		else if (Fail) 
		{
			Destroy(gameObject);
		}
        else if (OutOfTime()){
            Manager.MissedEvent(this);
            Destroy(gameObject);
        }

        // Destroy takes effect at the end of the frame, so the appearance is still refreshed on
        // the frame the prompt is removed.
        SetButtonAppearance();
    }

    void OnDisable()
    {
        Success = false;
    }

    MiniGameTapEvent NearestWithSameKey()
    {
        // Scans only the Panel's direct children, which is where the manager parents every prompt.
        return Manager.Panel.transform.Cast<Transform>()
            .Select(t => t.GetComponent<MiniGameTapEvent>())
            .Where(e => e != null && e.Data.PatternIndex == Data.PatternIndex)
            .OrderBy(e => Mathf.Abs(Manager.SongTime - e.Data.ActionTime))
            .FirstOrDefault();
    }

    void SetButtonAppearance()
    {
        float beatOffset = Manager.SongTime - Data.ActionTime;
        button.Image.sprite = Mathf.Abs(beatOffset) < MiniGameTimedEventManager.EventSuccessMaxDeltaTime ? onBeatSprite : normalSprite;
        // Alpha is 1 on the beat, above 1 before it, and falls to 0 at 0.2 s late, e.g. 0.1 s late
        // gives 0.5.
        button.Image.color = new Color(1f, 1f, 1f, (MiniGameTimedEventManager.EventSuccessMaxDeltaTime - beatOffset) / MiniGameTimedEventManager.EventSuccessMaxDeltaTime);

        timingRing.SetAppearance (beatOffset, Data.Duration, MiniGameTimedEventManager.EventSuccessMaxDeltaTime);
    }
}
