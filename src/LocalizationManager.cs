/*
 * Keeps one persistent instance that loads a key-to-text table for a locale from a JSON file under
 * streaming assets and answers lookups. On the first Awake it takes the system language's
 * two-letter code, saves it as the user's locale and starts loading it; duplicate instances
 * destroy themselves. SetLocale falls back to English for codes not in AVAILABLE_LOCALES. When a
 * load finishes, IsReady turns true and OnLocaleChanged fires so listeners can refresh their text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;

namespace SolleLor {

[System.Serializable]
public class LocalizationData
{
	public LocalizationItem[] items;
}

[System.Serializable]
public class LocalizationItem
{
	public string key;
    public string value;
}

public class LocalizationManager : MonoBehaviour {

	private static readonly string LOCALE_RUSSIAN = "RU";
	private static readonly string LOCALE_ENGLISH = "EN";
	private static readonly string[] AVAILABLE_LOCALES = { LOCALE_RUSSIAN, LOCALE_ENGLISH };
	private static readonly string LOCALE_DEFAULT = LOCALE_ENGLISH;
	private static readonly string MISSED_LOCALIZED_TEXT = "LOCALIZE_ME";

	public static LocalizationManager Instance { get { return instance; } }
	public delegate void LocaleChangedHandler();
	public event LocaleChangedHandler OnLocaleChanged;

	private Dictionary<string, string> _localizedText;
	private string _locale;
	private bool _isReady;

	private static LocalizationManager instance;

	void Awake() 
	{
		if (instance == null)
		{
			instance = this;
			var language = LanguageHelper.Get2LetterISOCodeFromSystemLanguage();
			PreferencesManager.Instance.SetUserLocale(language);
			this.SetLocale(language);
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public bool IsReady()
	{
		return _isReady;
	}

	public void SetLocale(string locale)
	{
		// _locale changes only once a load completes, so repeating the call while the same locale
		// is still loading starts a second load.
		if (_locale == locale) return;
		var contains = false;
		for (var i = 0; i < AVAILABLE_LOCALES.Length; i++)
		{
			if (AVAILABLE_LOCALES[i] == locale)
			{
				contains = true;
				break;
			}
		}
		if (contains == false)
		{
			locale = LOCALE_DEFAULT;
		}
  		StartCoroutine(LoadLocalizedText(locale));
	}

    public string GetText(string key, string[] addParams = null)
	{
		string result = MISSED_LOCALIZED_TEXT;
		// Unknown keys give LOCALIZE_ME. With addParams the text is used as a format string, so
		// "{0} lines" with ["5"] gives "5 lines".
		if (_localizedText.ContainsKey(key))
		{
			result = _localizedText[key];
		}
		if (addParams != null)
		{
			result = string.Format(result, addParams);
		}
		return result;
	}

	protected IEnumerator LoadLocalizedText(string locale)
	{
        // Clearing the dictionary first means GetText returns LOCALIZE_ME for every key while a
        // load is in progress, and the manager is not ready until it ends.
        _isReady = false;
        _localizedText = new Dictionary<string, string>();
        string filePath = Path.Combine(Application.streamingAssetsPath, "localization/"+ locale + ".json");
        string dataAsJson = string.Empty;
        // Paths with a scheme, such as Android's jar URL, must be fetched with WWW and waited on.
        // Plain file paths are read synchronously, so the whole load then finishes inside the
        // StartCoroutine call.
        if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            yield return www;
            if (www.error == null)
            {
                // Drops the first three bytes, the size of a UTF-8 byte order mark, before
                // decoding.
                dataAsJson = System.Text.Encoding.UTF8.GetString(www.bytes, 3, www.bytes.Length - 3);
            }
            else
            {
                throw new System.Exception("SolleLor.LoadLocalizedText: No localization file for locale " + locale);
            }
        }
        else
        {
			dataAsJson = File.ReadAllText(filePath);
		}
		if (dataAsJson != string.Empty)
		{
			LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
			for (int i = 0; i < loadedData.items.Length; i++)
			{
				// Add throws on a duplicate key, which stops the load before the manager becomes
				// ready.
				_localizedText.Add(loadedData.items[i].key, loadedData.items[i].value);
			}
			_locale = locale;
			_isReady = true;
			if (OnLocaleChanged != null)
			{
				OnLocaleChanged();
			}
		}
		else
		{
			throw new System.Exception("SolleLor.LoadLocalizedText: No localization file for locale " + locale);
		}
	}
}

} // namespace SolleLor
