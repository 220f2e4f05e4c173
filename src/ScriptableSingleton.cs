using UnityEngine;

/// <summary>
/// An asset loaded once from Resources under the type's name.
/// </summary>
public class ScriptableSingleton<T> : ScriptableObject where T : ScriptableObject
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Resources.Load<T>(typeof(T).Name);
            }
            return instance;
        }
    }
}
