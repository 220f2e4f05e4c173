/// <summary>
/// The flyout of a place on the main screen (bank, stores, studio, venues); all its workings are
/// Flyout's.
/// </summary>
public class LocationFlyout : Flyout
{
}
