/*
 * Stores the whole save as one JSON object of string sections under a single PlayerPrefs key.
 * Handlers register under a key. LoadGame parses the sections and gives each handler its own
 * section together with the save's version. SaveGame collects a fresh section from every live
 * handler, keeps sections whose handler is absent or destroyed, stamps the version and writes
 * everything back. Handlers that register after LoadGame are loaded at registration, so
 * registration order relative to loading does not matter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class SaveGameSystem
{
    #region Constants

    /// <summary>
    /// Written into every save, and used as the loaded version when a save has none.
    /// </summary>
    public const int SAVE_VERSION = 2;

    private const string SAVE_PREFS_KEY = "SAVE_GAME";

    private const string VERSION_KEY = "Version";

    #endregion


    #region Static references

    private static SaveGameSystem instance;

    #endregion


    public event Action OnBeforeGameSaved;

    /// <summary>
    /// One handler per key; registering a key again replaces the earlier handler.
    /// </summary>
    private readonly Dictionary<string, ISaveGameDataHandler> handlers = new Dictionary<string, ISaveGameDataHandler>();

    /// <summary>
    /// The sections last read or written; null before the first load and after SetSaveData.
    /// </summary>
    private Dictionary<string, string> loadedSections;

    private int loadedVersion = SAVE_VERSION;


    #region Properties

    public static SaveGameSystem Instance
    {
        get
        {
            if (instance == null)
            {
                // Created lazily on first use; after DestroyInstance, the next access makes a
                // fresh system with no handlers or loaded data.
                instance = new SaveGameSystem();
            }

            return instance;
        }
    }

    public static void DestroyInstance()
    {
        instance = null;
    }

    public bool IsSaveEnabled { get; set; }

    public bool IsGameDataLoaded { get; private set; }

    public string LastSaveGameData { get; private set; }

    public float LastSaveLoadTime { get; private set; }

    #endregion


    public void RegisterSaveGameData(string key, ISaveGameDataHandler handler)
    {
        handlers[key] = handler;

        // Handlers that register after LoadGame get their section at once.
        if (IsGameDataLoaded)
        {
            LoadSection(key, handler);
        }
    }

    public void LoadGame()
    {
        string saveData = GetSaveData();
        loadedSections = ParseSaveData(saveData);

        string version;
        // A missing or non-numeric version falls back to SAVE_VERSION; TryParse leaves 0 on
        // failure, hence the reset.
        if (!loadedSections.TryGetValue(VERSION_KEY, out version) || !int.TryParse(version, out loadedVersion))
        {
            loadedVersion = SAVE_VERSION;
        }

        LastSaveGameData = saveData;
        LastSaveLoadTime = Time.time;
        // Set even when the save was empty or corrupt, so later registrations still go through
        // LoadSection.
        IsGameDataLoaded = true;

        // Iterates over a copy because a handler's load may register another handler, and changing
        // the dictionary during enumeration would throw.
        foreach (KeyValuePair<string, ISaveGameDataHandler> pair in new List<KeyValuePair<string, ISaveGameDataHandler>>(handlers))
        {
            LoadSection(pair.Key, pair.Value);
        }
    }

    public string SaveGame()
    {
        if (OnBeforeGameSaved != null)
        {
            // Raised before the sections are collected, so listeners can update state that the
            // handlers then write.
            OnBeforeGameSaved();
        }

        // Sections of handlers that have not registered yet are kept as loaded.
        Dictionary<string, string> sections = loadedSections != null ? new Dictionary<string, string>(loadedSections) : new Dictionary<string, string>();
        foreach (KeyValuePair<string, ISaveGameDataHandler> pair in handlers)
        {
            // Destroyed handlers keep the section they last saved or loaded.
            if (!IsDestroyed(pair.Value))
            {
                sections[pair.Key] = pair.Value.GetSaveGameData();
            }
        }
        // Written last, so it overrides any handler registered under the Version key.
        sections[VERSION_KEY] = SAVE_VERSION.ToString();

        string saveData = JsonConvert.SerializeObject(sections);
        PlayerPrefs.SetString(SAVE_PREFS_KEY, saveData);
        PlayerPrefs.Save();

        loadedSections = sections;
        LastSaveGameData = saveData;
        LastSaveLoadTime = Time.time;
        return saveData;
    }

    public string GetSaveData()
    {
        return PlayerPrefs.GetString(SAVE_PREFS_KEY, string.Empty);
    }

    // Replaces the local save (e.g. with the cloud copy); it is applied by the next LoadGame after the restart.
    public void SetSaveData(string saveData)
    {
        if (string.IsNullOrEmpty(saveData))
        {
            PlayerPrefs.DeleteKey(SAVE_PREFS_KEY);
        }
        else
        {
            PlayerPrefs.SetString(SAVE_PREFS_KEY, saveData);
        }
        PlayerPrefs.Save();

        loadedSections = null;
        IsGameDataLoaded = false;
        IsSaveEnabled = false;
    }

    public void ClearSaveData()
    {
        SetSaveData(null);
        LastSaveGameData = null;
    }

    private void LoadSection(string key, ISaveGameDataHandler handler)
    {
        string dataString;
        // Missing or empty sections and destroyed handlers are skipped, leaving the handler's
        // current state as it is.
        if (loadedSections == null || !loadedSections.TryGetValue(key, out dataString) || string.IsNullOrEmpty(dataString) || IsDestroyed(handler))
        {
            return;
        }

        try
        {
            handler.LoadSaveGameData(loadedVersion, dataString);
        }
        catch (Exception e)
        {
            Debug.LogError("SaveGameSystem: cannot load section " + key + ": " + e);
        }
    }

    private static Dictionary<string, string> ParseSaveData(string saveData)
    {
        if (!string.IsNullOrEmpty(saveData))
        {
            try
            {
                Dictionary<string, string> sections = JsonConvert.DeserializeObject<Dictionary<string, string>>(saveData);
                // The JSON text null deserializes to null and falls through to an empty set;
                // errors other than JsonException propagate.
                if (sections != null)
                {
                    return sections;
                }
            }
            catch (JsonException e)
            {
                Debug.LogError("SaveGameSystem: corrupt save data: " + e.Message);
            }
        }

        return new Dictionary<string, string>();
    }

    private static bool IsDestroyed(ISaveGameDataHandler handler)
    {
        UnityEngine.Object unityObject = handler as UnityEngine.Object;
        // Unity's == reports destroyed objects as null; ReferenceEquals tells those apart from
        // handlers that are not Unity objects at all, which count as alive.
        return !ReferenceEquals(unityObject, null) && unityObject == null;
    }
}
