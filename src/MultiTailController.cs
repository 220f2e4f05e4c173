using UnityEngine;

/// <summary>
/// A label bubble with several tails, of which only the active one is shown.
/// </summary>
public class MultiTailController : MonoBehaviour
{
    public LabelTail[] Tails;
    [SerializeField]
    private LabelTail activeTail;

    /// <summary>
    /// Setting it hides every other tail; null hides them all.
    /// </summary>
    public LabelTail ActiveTail
    {
        get { return activeTail; }
        set
        {
            activeTail = value;
            foreach (LabelTail tail in Tails)
            {
                tail.gameObject.SetActive(tail == activeTail);
            }
        }
    }
}
