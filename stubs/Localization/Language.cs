// Replacement for the M2H Localization package's Language class: string sheets read from <ResourcesRoot>/Languages/<sheet>.json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class Language
{
    private const string DefaultSheet = "Game";

    // cached by file path, so a different resources root loads afresh
    private static readonly Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

    public static string Get(string key, string sheet = DefaultSheet)
    {
        string text;
        if (key != null && Sheet(sheet).TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    public static bool Has(string key, string sheet = DefaultSheet)
    {
        return key != null && Sheet(sheet).ContainsKey(key);
    }

    private static Dictionary<string, string> Sheet(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            name = DefaultSheet;
        }
        string path = Path.Combine(EngineHost.ResourcesRoot, "Languages", name + ".json");
        Dictionary<string, string> sheet;
        if (!sheets.TryGetValue(path, out sheet))
        {
            if (File.Exists(path))
            {
                sheet = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
            }
            else
            {
                Debug.LogWarning("Language: no sheet " + path);
            }
            sheet = sheet ?? new Dictionary<string, string>();
            sheets[path] = sheet;
        }
        return sheet;
    }
}
