/*
 * Lazily created singleton that loads a text resource named Chinese or English, chosen by system
 * language, into a key to value map with one key=value pair per newline-separated line. GetValue
 * falls back to the key itself, and in found values swaps three fixed price substrings for others.
 */
using System.Collections.Generic;
using UnityEngine;

public class I18NManager
{
    static I18NManager instance;

    private const string chinese = "Chinese";

    private const string english = "English";

    private string language = chinese;

    public static I18NManager Instance
    {
        get { 
            if(instance == null)
            {
                instance = new I18NManager();
            }
            return instance;
        }
        set { }
    }

    private Dictionary<string, string> dic = new Dictionary<string, string>();

    public I18NManager()
    {
        if (Application.systemLanguage.ToString() == "ChineseSimplified" || Application.systemLanguage.ToString() == chinese)
        {
            language = chinese;
        }
        else
        {
            language = english;
        }
        TextAsset ta = Resources.Load<TextAsset>(language);

        // If the resource is absent, ta is null and this line throws.
        string str = ta.text;
        string[] lineArray = str.Split('\n');

        foreach (var line in lineArray)
        {
            if (line == null) continue;
            string[] parms = line.Split('=');
            // Lines without exactly one '=' are skipped; a repeated key makes Dictionary.Add
            // throw.
            if (parms.Length != 2) continue;
            dic.Add(parms[0], parms[1]);
        }
    }

    public string GetValue(string key)
    {
        if (!dic.ContainsKey(key))
        {
            return key;
        }
        string value = null;
        dic.TryGetValue(key, out value);
        if (value.Contains("12元")) {
            value = value.Replace("12元","10元");
        }
        if (value.Contains("18元")) {
            value = value.Replace("18元","15元");
        }
        if (value.Contains("25元")) {
            value = value.Replace("25元","20元");
        }
        return value;
    }
}
