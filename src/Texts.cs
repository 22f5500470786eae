using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using YamlDotNet.RepresentationModel;

/// <summary>
/// Translated texts. Each language is a YAML file under Resources/lang/ whose nested maps give
/// dotted keys: "menu:" then "save_load:" then "delete:" is "menu.save_load.delete". The file's
/// language_name is what the language menu shows.
/// </summary>
public static class Texts
{
    /// <summary>
    /// Resources/lang file names, in the order the language menu lists them. The first is the
    /// default.
    /// </summary>
    static readonly string[] languageFiles = { "en", "de" };

    static List<Dictionary<string, string>> tables;
    static string[] languageNames;
    static int current;

    static List<ParamlessFunction> subscribers = new List<ParamlessFunction>();

    static Texts()
    {
        load();
        // A scene loaded on its own replaces the objects that subscribed, so their callbacks go;
        // an additive one (the main scene behind the load screen) keeps them.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (mode == LoadSceneMode.Single) subscribers.Clear();
        };
    }

    /// <summary>
    /// Run by every menu start. Takes up the language saved by the settings (PlayerPrefs
    /// "text_language"), so loading the settings later changes nothing.
    /// </summary>
    public static void Start()
    {
        current = PlayerPrefs.HasKey("text_language")
            ? Mathf.Clamp(PlayerPrefs.GetInt("text_language"), 0, languageNames.Length - 1)
            : 0;
    }

    public static string Get(string key)
    {
        return tables[current].TryGetValue(key, out string text) ? text : "Missing Translation";
    }

    public static bool HasTranslation(string key)
    {
        return tables[current].ContainsKey(key);
    }

    /// <summary>
    /// Calls back at once and again after each language change.
    /// </summary>
    public static void Subscribe(ParamlessFunction callback)
    {
        subscribers.Add(callback);
        callback();
    }

    public static string Language => languageNames[current];

    public static string[] AllLanguages()
    {
        return (string[])languageNames.Clone();
    }

    public static int IndexOf(string language)
    {
        return System.Array.IndexOf(languageNames, language);
    }

    /// <summary>
    /// Subscribers hear of a real change only.
    /// </summary>
    public static void ChangeLanguage(int index)
    {
        if (index == current) return;
        current = index;
        foreach (ParamlessFunction callback in subscribers.ToArray())
        {
            callback();
        }
    }

    static void load()
    {
        tables = new List<Dictionary<string, string>>();
        languageNames = new string[languageFiles.Length];
        for (int i = 0; i < languageFiles.Length; i++)
        {
            var yaml = new YamlStream();
            yaml.Load(new StringReader(Resources.Load<TextAsset>("lang/" + languageFiles[i]).text));

            var table = new Dictionary<string, string>();
            flatten((YamlMappingNode)yaml.Documents[0].RootNode, "", table);
            tables.Add(table);
            languageNames[i] = table["language_name"];
        }
    }

    static void flatten(YamlMappingNode map, string prefix, Dictionary<string, string> table)
    {
        foreach (var entry in map.Children)
        {
            string key = prefix + ((YamlScalarNode)entry.Key).Value;
            if (entry.Value is YamlMappingNode child)
            {
                flatten(child, key + ".", table);
            }
            else
            {
                table[key] = ((YamlScalarNode)entry.Value).Value;
            }
        }
    }
}
