/*
 * Asset holding a song's audio, metadata, tempo and timed events. LoadData rebuilds the events
 * from a CSV file, turning 1-based bar and beat columns into seconds and carrying an optional
 * timing-group name from row to row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SongObject : ScriptableObject
{

    public AudioClip SongAudio;
    public List<MiniGameTimedEvent> SongEvents;

    public string Title;
    public string Artist;

    public Sprite SamplesImage;
    public string dataFile;

    public int EventCount
    {

        get { return SongEvents.Count; }

    }

    public int bpm;
    public float firstBeat;

    public float SecondsPerBeat
    {
        get
        {
            // A bpm of 0 or less gives 0 rather than dividing by zero.
            return bpm > 0 ? 60.0f / bpm : 0.0f;
        }
    }

	//For working with Spreadsheet version
	[ContextMenu("LoadDataFromFile")]
	public void LoadData()
	{
		SongEvents = new List<MiniGameTimedEvent> ();

		string path = string.Format("Assets/Resources/SongData/{0}", dataFile);
		CSVData file = CSVReader.ReadFile(path);
		string timingGroup = string.Empty;
      
		int beatsPerBar = 4;
		int patternIndex = 0;
        int firstDataRow = 1;

        // Row 0 is skipped as a header. Int32.Parse and float.Parse throw on cells that are not
        // numbers, which stops the load.
        for (int i = firstDataRow; i < file.Count; ++i)
        {
            int bar = Int32.Parse(file.data[i].data[0]) - 1;
            float beat = float.Parse(file.data[i].data[1]) - 1;

            // An out-of-range beat is only warned about and still produces an event.
            if (beat >= beatsPerBar || beat < 0)
            {
                Debug.LogWarning("Weird beat value (" + file.data[i].data[1] + ") on line " + i );
            }

            // For example, at 120 bpm bar 2, beat 3 becomes bar 1, beat 2, so (1·4 + 2) · 0.5 = 3
            // s.
            float time = (bar * beatsPerBar + beat) * SecondsPerBeat;
            int duration = 1;
            // The Id is the CSV row index, so Ids start at 1.
            int eventId = i;

            // A group name carries forward until a row names a new one. patternIndex counts rows
            // since that group began, 0 on the naming row.
            if (file.data[i].data.Length >= 3 && !string.IsNullOrEmpty(file.data[i].data[2]))
            {
                timingGroup = file.data[i].data[2];
                patternIndex = 0;
            }
            else if (i > firstDataRow)
            {
                ++patternIndex;
            }

            SongEvents.Add(new MiniGameTimedEvent(eventId, time, duration, timingGroup, patternIndex));
        }
    }

}
