/// <summary>
/// Tells whether an achievement is unlocked, given its optional int parameter.
/// </summary>
public delegate bool CheckUnlocked(int param);
