// Stand-in for FileBasedPrefs (asset store package): typed key/value prefs kept in one file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class FileBasedPrefs
{
    const string FileName = "saveData.txt";

    static Dictionary<string, object> data = new Dictionary<string, object>();
    static string loadedFolder;

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, FileName); }
    }

    static void EnsureLoaded()
    {
        string folder = Application.persistentDataPath;
        if (loadedFolder == folder)
        {
            return;
        }
        loadedFolder = folder;
        data = new Dictionary<string, object>();
        string path = SavePath;
        if (!File.Exists(path))
        {
            return;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Split('\t');
            if (parts.Length != 3)
            {
                continue;
            }
            string key = Unescape(parts[1]);
            string value = Unescape(parts[2]);
            switch (parts[0])
            {
                case "i": data[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "f": data[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
                default: data[key] = value; break;
            }
        }
    }

    static void Save()
    {
        EnsureLoaded();
        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, object> pair in data)
        {
            string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
            string value = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture)
                : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
        }
        Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
        File.WriteAllText(SavePath, sb.ToString());
    }

    static string Escape(string s)
    {
        return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
    }

    static string Unescape(string s)
    {
        StringBuilder sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '\\' && i + 1 < s.Length)
            {
                i++;
                sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
            }
            else
            {
                sb.Append(s[i]);
            }
        }
        return sb.ToString();
    }

    static void Set(string key, object value)
    {
        EnsureLoaded();
        data[key] = value;
        Save();
    }

    // A key keeps the type it was last set with; reading it as another type gives the default, as the package does.
    static bool TryGet<T>(string key, out T value)
    {
        EnsureLoaded();
        object stored;
        if (key != null && data.TryGetValue(key, out stored) && stored is T)
        {
            value = (T)stored;
            return true;
        }
        value = default(T);
        return false;
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return TryGet(key, out value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return TryGet(key, out value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value;
        return TryGet(key, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value) { Set(key, value); }

    public static void SetFloat(string key, float value) { Set(key, value); }

    public static void SetString(string key, string value) { Set(key, value ?? ""); }

    public static bool HasKey(string key)
    {
        EnsureLoaded();
        return key != null && data.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        EnsureLoaded();
        if (key != null && data.Remove(key))
        {
            Save();
        }
    }

    public static void DeleteAll()
    {
        EnsureLoaded();
        data.Clear();
        if (File.Exists(SavePath))
        {
            File.Delete(SavePath);
        }
    }

    public static bool DoesSaveFileExist()
    {
        return File.Exists(SavePath);
    }

    public static void ManualySave()
    {
        Save();
    }
}
