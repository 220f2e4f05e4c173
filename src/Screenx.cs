using UnityEngine;

/// <summary>
/// The screen area the UI may use; here the whole screen.
/// </summary>
public static class Screenx
{
    public static int safeWidth
    {
        get { return Screen.width; }
    }

    public static int safeHeight
    {
        get { return Screen.height; }
    }
}
