/// <summary>
/// How well a tap hit its beat.
/// </summary>
public enum SuccessQuality
{
    Miss,
    Bad,
    Good,
    Perfect
}
