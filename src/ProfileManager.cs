/*
 * Saves and loads every registered IProfileData as one JSON file under the persistent data path,
 * with each chunk stored under its own key next to a format version. Callers group several changes
 * with PushSaveBatch and PopSaveBatch, so that any Save calls in between become a single write
 * when the outermost batch closes. Load marks a loading state that turns Save into a no-op, so
 * data objects that save while being restored cannot overwrite the file halfway through.
 */
using MiniJSON;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;


public static class ProfileManager
{

    /// <summary>
    /// Set only for the duration of Load, so that Save calls made from ReadSaveData are ignored.
    /// </summary>
    static bool isLoading;
    public static bool IsLoading
    {
        get { return isLoading; }
    }

    static string SaveFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    /// <summary>
    /// Records that a Save was asked for while a batch was open, so the last PopSaveBatch writes
    /// once.
    /// </summary>
    static bool performSaveOnBatchEnd = false;
    static List<IProfileData> profileData = new List<IProfileData>();
    static int version = 1;
    static string versionKey = "version";
    /// <summary>
    /// Nesting depth of open batches. Pushes and pops must pair up, and a pop at depth 0 only logs
    /// a warning.
    /// </summary>
    static int saveBatchDepth = 0;



    public static bool ProfileExists
    {
        get { return File.Exists(SaveFilePath); }
    }

    public static void AddProfileData(IProfileData data)
    {
        profileData.Add(data);
    }

    public static void Clear()
    {
        if (File.Exists(SaveFilePath))
            File.Delete(SaveFilePath);
    }

    public static void PushSaveBatch()
    {
        ++saveBatchDepth;
    }

    /// <summary>
    /// Only the pop that brings the depth back to 0 writes, and only if a Save was deferred. With
    /// Push, Push, Save, Pop, Pop there is one write, on the second Pop.
    /// </summary>
    public static void PopSaveBatch()
    {
        if (saveBatchDepth > 0)
        {
            --saveBatchDepth;
            if (saveBatchDepth == 0 && performSaveOnBatchEnd)
            {
                performSaveOnBatchEnd = false;
                Save();
            }
        }
        else
        {
            Debug.LogWarning("Attempted to pop save batch without matching push");
        }
    }

    /// <summary>
    /// Collects each data object's chunk under its SaveDataKey. If two objects share a key, the
    /// later one in registration order wins.
    /// </summary>
    public static void Save()
    {
        if (saveBatchDepth > 0)
        {
            performSaveOnBatchEnd = true;
            return;
        }

        if (isLoading)
            return;
        
        Dictionary<string, object> profile = new Dictionary<string, object>();
        foreach (IProfileData data in profileData)
        {
            profile[data.SaveDataKey] = data.CollectSaveData();
        }

        // The version is written after the chunks, so a data object using the key "version" would
        // be overwritten.
        profile[versionKey] = version;

        File.WriteAllText(SaveFilePath, Json.Serialize(profile));

    }

    /// <summary>
    /// Returns false when there is no file, when the version is missing or differs, or when
    /// anything throws, including a JSON root that is not an object. A chunk missing for one key is
    /// only logged, and that object keeps its current state.
    /// </summary>
    public static bool Load()
    {

        if (!ProfileExists)
        {
            Debug.LogWarning("No save file to load");
            return false;
        }

        try
        {
            isLoading = true;

            string contents = File.ReadAllText(SaveFilePath);
            Dictionary<string, object> savedDataDict =
                (Dictionary<string, object>)Json.Deserialize(contents);

            // The stored version is unboxed as long, so it only compares when the deserializer
            // returned it as a long.
            if (!savedDataDict.ContainsKey(versionKey) || (long)savedDataDict[versionKey] != version)
            {
                Debug.LogError("Save format version mismatch");
                return false;
            }

            foreach (IProfileData data in profileData)
            {
                object dataChunk;
                if (savedDataDict.TryGetValue(data.SaveDataKey, out dataChunk))
                {
                    data.ReadSaveData(dataChunk);
                }
                else
                {
                    Debug.LogError("No saved data for key " + data.SaveDataKey);
                }
            }

            Debug.Log("Loaded saved data");

            // Runs only once every chunk has been read.
            Player.Instance.reports.GenerateNewReports();


        }
        catch (Exception e)
        {
            Debug.LogError("Exception while loading: " + e);
            return false;
        }
        finally
        {
            // Runs on every exit, including the early version-mismatch return, so Save is never
            // left disabled.
            isLoading = false;
        }

        return true;
    }

    /// <summary>
    /// The batch turns any saves that the individual resets trigger into one write when it is
    /// popped.
    /// </summary>
    public static void ResetProfileData()
    {
        PushSaveBatch();
        foreach (IProfileData data in profileData)
        {
            data.ResetProfileData();
        }
        // A new profile has no payroll yet, so no reports.
        Player.Instance.reports.GenerateNewReports();
        PopSaveBatch();
    }

}
