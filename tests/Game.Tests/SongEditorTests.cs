/*
 * Loads a song's events from a CSV data file and drives the song editor's bars, its info panel and
 * the bars' drag handles. It then checks that switching the editor off writes the events back
 * snapped, sorted and renumbered. It also checks that InfoList builds one labelled row per pair.
 * BuildEditor wires a bar prefab whose left and right handles report to that bar. Drag moves the
 * mouse to a time on a screen 18 s wide and sends a drag to a handle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SongEditorTests
{
    static SongEditor BuildEditor(SongObject song)
    {
        TimedEventHelper bar = TestScene.Prefab<TimedEventHelper>();
        // Each handle's helper points back at its bar, so a drag on either one changes that bar's
        // start or action time.
        bar.LeftDrag.AddComponent<TimedEventLengthHelper>().Manager = bar;
        bar.RightDrag.AddComponent<TimedEventLengthHelper>().Manager = bar;
        SongEditor editor = TestScene.Make<SongEditor>();
        editor.Song = song;
        editor.TimedEventHelper = bar.gameObject;
        editor.InfoPanel = TestScene.Make<SelectedEvenInfoPanel>();
        editor.InfoPanel.Manager = editor;
        editor.InfoPanel.On();
        return editor.On();
    }

    static void Drag(GameObject handle, TimedEventHelper bar, float time)
    {
        // The mouse x is time / 18 of the screen width. For example, 8 s is 4/9 of the width.
        Input.MoveMouse(new Vector3(time / 18f * Screen.width, 0, 0));
        handle.GetComponent<TimedEventLengthHelper>().OnDrag(new PointerEventData { pointerDrag = handle });
    }

    [Fact]
    public void EditorImportsShowsEditsAndRenumbersASongsEvents()
    {
        TestScene.Start();
        SongObject song = ScriptableObject.CreateInstance<SongObject>();
        song.dataFile = "NightDrive.csv";
        song.bpm = 120;
        song.SongAudio = AvailableSongs.Instance.Songs[0].SongAudio;
        song.LoadData();

        // Bar 3, beat 1 at 120 bpm is 4 s; the group named on the first row carries on.
        Assert.Equal(17, song.SongEvents.Count);
        Assert.Equal(4f, song.SongEvents[0].ActionTime);
        Assert.Equal(5f, song.SongEvents[1].ActionTime);
        Assert.Equal("square", song.SongEvents[1].PatternName);
        Assert.Equal(1, song.SongEvents[1].PatternIndex);

        SongEditor editor = BuildEditor(song);
        Assert.Equal(17, editor.EventHelperList.Count);
        // [3,4] and [4,5] touch, so the second bar goes down a rail.
        Assert.Equal(new[] { 0, 1, 0 }, new[] { editor.EventHelperList[0].Rail, editor.EventHelperList[1].Rail, editor.EventHelperList[2].Rail });

        TimedEventHelper selected = editor.EventHelperList[1];
        selected.OnSelect(new BaseEventData());
        // The fields are in beats: at 120 bpm one second is two beats, so an action at 5 s reads
        // "10" and a start at 4 s reads "8".
        Assert.Equal("10", editor.InfoPanel.ActionField.text);
        Assert.Equal("8", editor.InfoPanel.StartTimeField.text);

        editor.InfoPanel.StartTimeField.text = "10";
        editor.InfoPanel.ActionField.text = "12";
        // A start of 10 beats (5 s) and an action of 12 beats (6 s) give ActionTime 6 and Duration
        // 1.
        editor.InfoPanel.OnSubmitButtonPressed();
        // The edited bar is drawn anew.
        selected = editor.EventHelperList.Find(h => h.Id == editor.EventToEdit);
        Assert.Equal(6f, selected.ActionTime);
        Assert.Equal(1f, selected.Duration);
        // A start after the action is refused.
        editor.InfoPanel.StartTimeField.text = "14";
        editor.InfoPanel.OnSubmitButtonPressed();
        Assert.Equal(6f, selected.ActionTime);

        // The right handle moves the action to 8 s and keeps the start at 5 s, so the duration
        // becomes 3. The left handle then moves the start to 4 s for a duration of 4.
        Drag(selected.RightDrag, selected, 8f);
        Assert.Equal(8f, selected.ActionTime);
        Assert.Equal(3f, selected.Duration);
        Drag(selected.LeftDrag, selected, 4f);
        Assert.Equal(8f, selected.ActionTime);
        Assert.Equal(4f, selected.Duration);
        // 0.1 of the width is 1.8 s. Dragging the bar itself adds that to its action time, giving
        // 9.8 s.
        Input.MoveMouse(new Vector3(0.1f * Screen.width, 0, 0));
        selected.OnDrag(new PointerEventData());
        Assert.Equal(8f + 1.8f, selected.ActionTime, 3);

        editor.RemoveTimedEvent();
        Assert.Equal(16, song.SongEvents.Count);
        // Removing the selected event also clears the selection to -1.
        Assert.Equal(-1, editor.EventToEdit);

        song.SongEvents[0].ActionTime = 1.13f;
        editor.gameObject.SetActive(false);
        // Deactivating the editor puts the 1.13 s event on 1.25 s, a quarter-second mark.
        Assert.Equal(1.25f, song.SongEvents[0].ActionTime);
        List<float> times = song.SongEvents.ConvertAll(e => e.ActionTime);
        List<float> sorted = new List<float>(times);
        sorted.Sort();
        Assert.Equal(sorted, times);
        // Ids are renumbered by position after sorting, so the last of 16 events has id 15.
        Assert.Equal(15, song.SongEvents[15].Id);
        Object.Destroy(editor.gameObject);
        EngineLoop.Step();
    }

    [Fact]
    public void InfoListBuildsALabelledRowPerPair()
    {
        TestScene.Start();
        InfoList list = TestScene.Make<InfoList>();
        list.pairPrefab = TestScene.Prefab<PairPrefab>().gameObject;
        list.On();

        List<PairPrefab> rows = new List<PairPrefab>();
        foreach (Transform child in list.transform)
        {
            if (child.GetComponent<PairPrefab>() != null)
            {
                rows.Add(child.GetComponent<PairPrefab>());
            }
        }
        // The list builds ten rows. Row 3 pairs the label "string3:" with the value "3".
        Assert.Equal(10, rows.Count);
        Assert.Equal("string3:", rows[3].a.text);
        Assert.Equal("3", rows[3].b.text);
        Object.Destroy(list.gameObject);
        EngineLoop.Step();
    }
}
