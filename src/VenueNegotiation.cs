using UnityEngine;

/// <summary>
/// The panel VenueFlyout holds beside its play-song button; it has no behaviour of its own.
/// </summary>
public class VenueNegotiation : MonoBehaviour
{
}
