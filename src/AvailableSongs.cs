/*
 * Holds the shared song list and, the first time ShuffledSongs is read, wraps it in a ShuffleLoop
 * that every later read reuses.
 */
using LanreBex.Utils;
using UnityEngine;

public class AvailableSongs : ScriptableSingleton<AvailableSongs>
{
    public System.Collections.Generic.List<SongObject> Songs;

    private ShuffleLoop<SongObject> shuffledSongs;

    public ShuffleLoop<SongObject> ShuffledSongs
    {
        get
        {
            if (shuffledSongs == null)
            {
                shuffledSongs = new ShuffleLoop<SongObject>(Songs);
            }
            return shuffledSongs;
        }
    }
}
