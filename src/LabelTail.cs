using UnityEngine;

/// <summary>
/// A tail of a label bubble, pivoted at its tip.
/// </summary>
public class LabelTail : MonoBehaviour
{
    public Vector3 TipPosition
    {
        get { return transform.position; }
    }
}
