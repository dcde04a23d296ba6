/*
 * Wraps PlayerPrefs with typed getters and setters for sound settings, balance, locale, account
 * data, level, last bet index and line count, risk history and reel symbols. Each value has its
 * own key and a default for when the key is missing. Arrays are stored as comma-separated strings.
 * The component keeps one instance across scene loads and destroys any extra ones.
 */
using UnityEngine;

namespace SolleLor {
public class PreferencesManager : MonoBehaviour {

	private static readonly string USER_BALANCE = "USER_BALANCE";
	private static readonly string USER_LOCALE = "USER_LOCALE";

	private static readonly string AUTOMAT_BET = "AUTOMAT_BET";
	private static readonly string AUTOMAT_LINES = "AUTOMAT_LINES";
	private static readonly string RISK_HISTORY = "RISK_HISTORY";
	private static readonly string REELS_SYMBOLS = "REELS_SYMBOLS";

	private static readonly string USER_LEVEL = "USER_LEVEL";
	private static readonly string USER_ID = "USER_ID";
	private static readonly string USER_TOKEN ="USER_TOKEN";


	private static readonly string SOUND_ON = "SOUND_ON";
	private static readonly string MUSIC_ON = "MUSIC_ON";

	public static PreferencesManager Instance { get { return instance; } }

	private static PreferencesManager instance;
	private bool _isReady;

	void Awake() 
	{
		if (instance == null)
		{
			instance = this;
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

	public bool IsMusicOn()
	{
		// A missing key reads as 1, so music and sound start enabled.
		return PlayerPrefs.GetInt(MUSIC_ON, 1) == 1;
	}

	public void SetMusicOn(bool val)
	{
		PlayerPrefs.SetInt(MUSIC_ON, val ? 1 : 0);
	}

	public bool IsSoundOn()
	{
		return PlayerPrefs.GetInt(SOUND_ON, 1) == 1;
	}

	public void SetSoundOn(bool val)
	{
		PlayerPrefs.SetInt(SOUND_ON, val ? 1 : 0);
	}

	public long GetUserBalance()
	{
		// PlayerPrefs has no 64-bit integer type, so the balance is kept as decimal text and reads
		// as PlayerVO.INITIAL_BALANCE before the first save. A stored value that is not a number
		// makes long.Parse throw.
		return long.Parse(PlayerPrefs.GetString(USER_BALANCE, PlayerVO.INITIAL_BALANCE.ToString()));
	}

	public void SetUserBalance(long value)
	{
		PlayerPrefs.SetString(USER_BALANCE, value.ToString());
	}

	public string GetUserLocale()
	{
		return PlayerPrefs.GetString(USER_LOCALE, string.Empty);
	}

	public void SetUserLocale(string value)
	{
		PlayerPrefs.SetString(USER_LOCALE, value);
	}

	public string GetUserID()
	{
		return PlayerPrefs.GetString(USER_ID, string.Empty);
	}

	public void SetUserID(string id)
	{
		PlayerPrefs.SetString (USER_ID, id);
	}

	public string GetUserToken()
	{
		return PlayerPrefs.GetString(USER_TOKEN, string.Empty);
	}

	public void SetUserToken(string token)
	{
		PlayerPrefs.SetString (USER_TOKEN, token);
	}

	/// <summary>
	/// Defaults for a missing key are level 1, bet index 0 and line count 1.
	/// </summary>
	public int GetUserLevel()
	{
		return PlayerPrefs.GetInt(USER_LEVEL, 1);
	}

	public void SetUserLevel(int value)
	{
		PlayerPrefs.SetInt(USER_LEVEL, value);
	}

	public int GetLastBetIndex()
	{
		return PlayerPrefs.GetInt(AUTOMAT_BET, 0);
	}

	public void SetLastBetIndex(int value)
	{
		PlayerPrefs.SetInt(AUTOMAT_BET, value);
	}

	public int GetLastLines()
	{
		return PlayerPrefs.GetInt(AUTOMAT_LINES, 1);
	}

	public void SetLastLines(int value)
	{
		PlayerPrefs.SetInt(AUTOMAT_LINES, value);
	}

	public int[] GetRiskHistory()
	{
		string riskHistoryString = PlayerPrefs.GetString(RISK_HISTORY, string.Empty);
		int[] result;
		// A missing or empty entry gives an empty array; otherwise "3,0,7" becomes {3, 0, 7}. Any
		// element that fails to parse throws.
		if (riskHistoryString == string.Empty)
		{
			result = new int[] {};
		} else {
			var historyStrings = riskHistoryString.Split(',');
			result = new int[historyStrings.Length];
			for (int i = 0; i < historyStrings.Length; i++)
			{
				result[i] = int.Parse(historyStrings[i]);
			}
		}
		return result;
	}

	public void SetRiskHistory(int[] data)
	{
		var strings = new string[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			strings[i] = data[i].ToString();
		}
		// Uses the format GetRiskHistory reads; an empty array is stored as "" and reads back as
		// empty.
		PlayerPrefs.SetString(RISK_HISTORY, string.Join(",", strings));
	}

	/// <summary>
	/// Uses the same comma format as the risk history, with unsigned values.
	/// </summary>
	public uint[] GetReelsSymbols()
	{
		string result = PlayerPrefs.GetString(REELS_SYMBOLS, string.Empty);
		uint[] reels;
		if (result == string.Empty)
		{
			reels = new uint[] {};
		} else {
			var strings = result.Split(',');
			reels = new uint[strings.Length];
			for (uint i = 0; i < strings.Length; i++)
			{
				reels[i] = uint.Parse(strings[i]);
			}
		}
		return reels;
	}

	public void SetReelsSymbols(uint[] data)
	{
		var strings = new string[data.Length];
		for (uint i = 0; i < data.Length; i++)
		{
			strings[i] = data[i].ToString();
		}
		PlayerPrefs.SetString(REELS_SYMBOLS, string.Join(",", strings));
	}

	public static void ResetAllPreferences()
	{
		// Static, and erases every PlayerPrefs key of the application, including balance and
		// account data, not only the keys above.
		PlayerPrefs.DeleteAll();
	}
}

} // namespace SolleLor
