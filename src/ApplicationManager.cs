using UnityEngine;

namespace SolleLor {
/// <summary>
/// Persistent singleton that logs in to the server on start and keeps the machine config and the
/// player's data for both scenes.
/// </summary>
public class ApplicationManager : MonoBehaviour {

	public delegate void PlayerDataUpdatedHandler();
	public event PlayerDataUpdatedHandler PlayerDataUpdated;

	public static ApplicationManager Instance { get { return instance; } }

	public AutomatVO AutomatData { get; private set; }
	public PlayerVO PlayerData { get; private set; }

	private static ApplicationManager instance;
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

	void Start()
	{
		// A copy destroyed in Awake must not log in a second time.
		if (instance != this) return;

		ServerManager.Instance.LoginComplete += OnLoginComplete;
		ServerManager.Instance.PlayerDataResponse += OnPlayerDataResponse;
		// An empty stored id asks the server for a new identity.
		ServerManager.Instance.Login(PreferencesManager.Instance.GetUserID());
	}

	void OnDestroy()
	{
		if (instance != this || ServerManager.Instance == null) return;

		ServerManager.Instance.LoginComplete -= OnLoginComplete;
		ServerManager.Instance.PlayerDataResponse -= OnPlayerDataResponse;
	}

	public bool IsReady()
	{
		return _isReady;
	}

	private void OnLoginComplete(LoginVO data)
	{
		PreferencesManager.Instance.SetUserID(data.uid);
		PreferencesManager.Instance.SetUserToken(data.token);

		// The bet and lines chosen last time are applied to the server's config; a stored bet
		// index outside the bets falls back to the first bet.
		AutomatData = data.automatConfig;
		int betIndex = PreferencesManager.Instance.GetLastBetIndex();
		AutomatData.curBetIndex = AutomatData.IsPossibleBetIndex(betIndex) ? betIndex : 0;
		AutomatData.SetLines(PreferencesManager.Instance.GetLastLines());

		PlayerData = new PlayerVO
		{
			balance = data.balance,
			level = data.level,
			initialFS = data.restoreFS,
			restoreLinesFS = data.linesFS,
			restoreBetFS = data.betFS,
			// A round left unfinished is owed restoreFS spins, so it runs as a free-spin round
			// from its first spin, whatever the balance.
			lastSpin = new SpinVO { totalFS = data.restoreFS }
		};

		_isReady = true;
	}

	private void OnPlayerDataResponse(PlayerVO data)
	{
		// Coins added by a video or a purchase; only balance and level are taken, the rest of
		// PlayerData stays as it is.
		if (PlayerData == null) return;

		PlayerData.balance = data.balance;
		PlayerData.level = data.level;

		if (PlayerDataUpdated != null)
			PlayerDataUpdated();
	}
}

} // namespace SolleLor
