/*
 * Main recording studio flyout. On each enable it binds the two action buttons to open the song
 * selection panel in practice or record mode. Its dialogue shows the intro text the first time and
 * the return text afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecordingStudioMainPanel : FlyoutPanel
{
    public RecordingStudioSongSelectPanel SongSelectionPanel;
    public static string returnDialogue = "recordingStudio_main_returnDialogue";
    public static string introDialogue = "recordingStudio_main_introDialogue";
    public Dictionary<string, string> DialogueDictionary;

    /// <summary>
    /// Flipped by ChooseDialogue on the first dialogue, so later dialogues use the return text.
    /// </summary>
    public bool visited = false;

    public override bool HasTutorialContent
    {
        get
        {
            return true;
        }
    }

    public override string TutorialKey
    {
        get
        {
            return this.gameObject.name;
        }
    }

    //**********************//

    void OnEnable()
    {
        RegisterButtons();
    }

    void RegisterButtons()
    {
        flyoutBase.SetAction1("Practice Songs", delegate
        {
            PracticeSong();
        });

        flyoutBase.SetAction2("Record New Single", delegate
        {
            RecordASingle();
        });
    }

    public void PracticeSong()
    {
        // The context is set before opening so the selection panel already has its mode when it is
        // shown.
        SongSelectionPanel.ThisContext = RecordingStudioSongSelectPanel.SelectionContext.practice;
        flyoutBase.OpenPanel(SongSelectionPanel);
    }

    public void RecordASingle()
    {
        SongSelectionPanel.ThisContext = RecordingStudioSongSelectPanel.SelectionContext.record;
        flyoutBase.OpenPanel(SongSelectionPanel);
    }

    public override void DoDialogue()
    {
        flyoutBase.DialogueText.text = ChooseDialogue();
    }

    public string ChooseDialogue()
    {
        string key = "";

        if(visited)
        {
            key = returnDialogue;
        }
        else
        {
            visited = true;
            key = introDialogue;
        }

        return Localization.Get(key);
    }
}
