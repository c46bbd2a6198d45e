// Stand-in for NGUI (Tasharen's UI toolkit): texts by key from the CSV file Resources/Localization (KEY,English,...).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
    static Dictionary<string, string> mDictionary;

    static Localization()
    {
        EngineHost.Cleared += () => mDictionary = null;
    }

    public static string Get(string key)
    {
        if (mDictionary == null) mDictionary = Load();
        string val;
        return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
    }

    static Dictionary<string, string> Load()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        TextAsset asset = Resources.Load("Localization") as TextAsset;
        if (asset == null) return dict;
        List<List<string>> rows = ParseCsv(asset.text);
        if (rows.Count == 0) return dict;
        // Always reads the English column, or the second column when there is none, whereas NGUI
        // picks the column from Localization.language, which has no counterpart here.
        int col = rows[0].IndexOf("English");
        if (col < 1) col = 1;
        for (int i = 1; i < rows.Count; i++)
        {
            List<string> row = rows[i];
            if (row.Count > col && row[0].Length > 0) dict[row[0]] = row[col].Replace("\\n", "\n");
        }
        return dict;
    }

    // Fields split on commas; a quoted field may hold commas, line breaks and "" for a quote.
    static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder sb = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c != '"') sb.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { sb.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(sb.ToString()); sb.Length = 0; }
            else if (c == '\n')
            {
                row.Add(sb.ToString());
                sb.Length = 0;
                rows.Add(row);
                row = new List<string>();
            }
            else if (c != '\r') sb.Append(c);
        }
        if (sb.Length > 0 || row.Count > 0)
        {
            row.Add(sb.ToString());
            rows.Add(row);
        }
        return rows;
    }
}
