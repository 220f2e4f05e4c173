/// <summary>
/// Outcome of one offer; Waiting (the default) means the try is not used yet. A counter offer
/// counts as Success.
/// </summary>
public enum NegotiationAttemptStatus
{
    Waiting,
    Success,
    Failure
}
