/*
 * Loads key=value translations from a Resources text file named after the device language, falling
 * back to English, for lookup by key.
 */
using UnityEngine;
using System.Collections.Generic;

public class I18N : MonoBehaviour {
    private SystemLanguage[] LANGUAGES = {SystemLanguage.English};

    private Dictionary<string, string> mLocaleDict = new Dictionary<string, string>();

	// Use this for initialization
	void Start()
    {
         SystemLanguage language = SystemLanguage.English;
         for(int i = 0; i < LANGUAGES.Length; ++i)
         {
              if (Application.systemLanguage == LANGUAGES[i])
              {
                 language = Application.systemLanguage;
                 break;
              }
         }
        // LANGUAGES holds only English, so this always loads lang/english.
        string config = Resources.Load<TextAsset>("lang/" + language.ToString().ToLower()).text;
        string[] config_lines = config.Replace("\r\n", "\n").Replace("\r", "\n").Split('\n');
        for (int i = 0; i < config_lines.Length; ++i)
        {
            string[] conf = config_lines[i].Split('=');
            // Lines without exactly one '=' are skipped, including values that themselves contain
            // '='; a repeated key throws from Dictionary.Add.
            if (conf.Length == 2)
            {
                mLocaleDict.Add(conf[0].Trim(), conf[1].Trim());
            }
        }
    }

    public string LocaledString(string key)
    {
        if (mLocaleDict.ContainsKey(key))
        {
            return mLocaleDict[key];
        }
        // Missing keys yield an empty string.
        return string.Empty;
    }
}
