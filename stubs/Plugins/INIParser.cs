// Stand-in for the INIParser asset: reads INI text ([Section], key=value, ; and # comment lines) from a file or a TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class INIParser
{
    readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

    public void Open(string path) { Parse(File.Exists(path) ? File.ReadAllText(path) : string.Empty); }

    public void Open(TextAsset asset) { Parse(asset != null ? asset.text : string.Empty); }

    void Parse(string text)
    {
        sections.Clear();
        Dictionary<string, string> current = null;
        foreach (var raw in text.Split('\n'))
        {
            var line = raw.Trim();
            if (line.Length == 0 || line[0] == ';' || line[0] == '#') continue;
            if (line[0] == '[' && line.EndsWith("]"))
            {
                var name = line.Substring(1, line.Length - 2).Trim();
                if (!sections.TryGetValue(name, out current))
                    sections[name] = current = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                continue;
            }
            int eq = line.IndexOf('=');
            if (current == null || eq <= 0) continue;
            current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
        }
    }

    public bool IsSectionExists(string section) { return sections.ContainsKey(section); }

    string Get(string section, string key)
    {
        return sections.TryGetValue(section, out var s) && s.TryGetValue(key, out var v) ? v : null;
    }

    public string ReadValue(string section, string key, string defaultValue) { return Get(section, key) ?? defaultValue; }

    public int ReadValue(string section, string key, int defaultValue)
    {
        return int.TryParse(Get(section, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    }

    public double ReadValue(string section, string key, double defaultValue)
    {
        return double.TryParse(Get(section, key), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    }

    public float ReadValue(string section, string key, float defaultValue) { return (float)ReadValue(section, key, (double)defaultValue); }

    public bool ReadValue(string section, string key, bool defaultValue)
    {
        var s = Get(section, key);
        if (s == null) return defaultValue;
        if (bool.TryParse(s, out var b)) return b;
        return int.TryParse(s, out var i) ? i != 0 : defaultValue;
    }

    public T ReadValue<T>(string section, string key, T defaultValue) where T : struct, Enum
    {
        var s = Get(section, key);
        return s != null && Enum.TryParse(s, true, out T v) ? v : defaultValue;
    }
}
