/*
 * Turns each graded beat into an on-screen flair. Show picks the prefab that matches the
 * SuccessQuality, and SpawnFlair creates it at the spawn point under this object. Every spawned
 * flair is tracked, so OnDisable can destroy the ones still alive and empty the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeatAccuracyDisplay : MonoBehaviour
{
    public BeatAccuracyFlair perfectResultPrefab;
    public BeatAccuracyFlair goodResultPrefab;
    public BeatAccuracyFlair badResultPrefab;
    public BeatAccuracyFlair missResultPrefab;

    public GameObject spawnPoint;

    private List<BeatAccuracyFlair> existingFlair = new List<BeatAccuracyFlair>();
    public void Show(SuccessQuality quality)
    {
        switch (quality)
        {
            case SuccessQuality.Miss:
                SpawnFlair(missResultPrefab);
                break;
            case SuccessQuality.Bad:
                SpawnFlair(badResultPrefab);
                break;
            case SuccessQuality.Good:
                SpawnFlair(goodResultPrefab);
                break;
            case SuccessQuality.Perfect:
                SpawnFlair(perfectResultPrefab);
                break;
            // A quality with no prefab only logs a warning, and nothing is spawned.
            default:
                Debug.LogWarning("No flair defined for quality level " + quality);
                break;
        }
    }

    void SpawnFlair(BeatAccuracyFlair flairPrefab)
    {
        var flair = Instantiate(flairPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
        // Passing true keeps the spawn point's world position and rotation while the flair moves
        // under this transform.
        flair.transform.SetParent(transform, true);
        existingFlair.Add(flair);
    }

    void OnDisable()
    {
        for (int x = 0; x < existingFlair.Count; x++)
        {
            // A flair that already destroyed itself tests false here, so it is skipped.
            if (existingFlair[x])
            {
                Object.Destroy(existingFlair[x].gameObject);
            }
        }
        existingFlair.Clear();
    }
}
