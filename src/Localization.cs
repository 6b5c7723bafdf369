using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key and language, read from Resources/Localization/Strings: a tab-separated table whose
/// first row names the languages.
/// </summary>
public class Localization : SingletonBase<Localization>
{
    public string currentLanguageCode = "en";

    private readonly Dictionary<string, Dictionary<string, string>> _texts = new Dictionary<string, Dictionary<string, string>>();

    protected override void OnAwake()
    {
        base.OnAwake();

        var asset = Resources.Load<TextAsset>("Localization/Strings");
        var rows = asset.text.Replace("\r", string.Empty).Split('\n');
        var languages = rows[0].Split('\t');

        for (int i = 1; i < rows.Length; i++)
        {
            var cells = rows[i].Split('\t');

            for (int j = 1; j < cells.Length && j < languages.Length; j++)
            {
                if (!_texts.ContainsKey(languages[j]))
                    _texts[languages[j]] = new Dictionary<string, string>();

                _texts[languages[j]][cells[0]] = cells[j];
            }
        }
    }

    /// <summary>The text of key in the current language, else the key itself.</summary>
    public string Get(string key)
    {
        Dictionary<string, string> texts;
        string text;

        if (_texts.TryGetValue(currentLanguageCode, out texts) && texts.TryGetValue(key, out text))
            return text;

        return key;
    }
}
