/*
 * A named set of four positions in 1024×768 world space. GetPositionForEvent brings the event
 * index into range and converts the chosen point into 0–1 UI anchor coordinates.
 */
using UnityEngine;

[System.Serializable]
public class MiniGamePattern
{
    public string name;
    public Vector2[] positions = new Vector2[4];

    public Vector2 GetPositionForEvent(int eventIndex) {
        return WorldToUISpace(positions[SanitizeIndex(eventIndex)]);
    }

    public bool Validate()
    {
        // Resizes the array to exactly four entries, keeping the leading ones and zero-filling the
        // rest. Returns true only when the array was changed.
        if (positions.Length != 4)
        {
            var resized = new Vector2[4];
            for (var x = 0; x < positions.Length && x < resized.Length; x++)
            {
                resized[x] = positions[x];
            }
            positions = resized;
            return true;
        }
        return false;
    }

    private int SanitizeIndex(int index)
    {
        var retIndex = index;
        if (retIndex < 0)
        {
            retIndex = 0;
        }
        if (retIndex >= positions.Length)
        {
            // A negative index becomes 0, and a large one wraps around, e.g. index 6 with four
            // positions becomes 2.
            retIndex %= positions.Length;
        }
        return retIndex;
    }

    private Vector2 WorldToUISpace(Vector2 worldCoords) {
        // The centre of the space maps to 0.5, e.g. x = 0 gives 0.5 and x = 512 gives 1.0.
        return new Vector2 (worldCoords.x / 1024f + 0.5f, worldCoords.y / 768f + 0.5f);
    }
}
