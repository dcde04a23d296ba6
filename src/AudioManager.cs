using UnityEngine;

namespace SolleLor {
/// <summary>
/// Persistent singleton playing the music and the sound effects. The music and sound switches are
/// kept in PreferencesManager; with sound off no effect is played.
/// </summary>
public class AudioManager : MonoBehaviour {

	public AudioSource musicSource;
	public AudioSource sfxSource;
	/// <summary>
	/// Loops the reel spin sound until StopGameplaySFXes.
	/// </summary>
	public AudioSource reelSource;

	public AudioClip musicClip;
	public AudioClip buttonTapClip;
	public AudioClip autoOnClip;
	public AudioClip autoOffClip;
	public AudioClip maxBetButtonClip;
	public AudioClip paytableListClip;
	public AudioClip reelSpinClip;
	/// <summary>
	/// Indexed by symbol id.
	/// </summary>
	public AudioClip[] lineWinClips;
	public AudioClip shortLineWinClip;
	public AudioClip lineOfFiveWinClip;
	public AudioClip scatterWinClip;
	public AudioClip freeSpinsEndClip;
	public AudioClip instantBonusWinClip;
	public AudioClip instantBonusBangClip;
	public AudioClip instantBonusCoinsClip;
	public AudioClip riskButtonClip;
	public AudioClip riskCardOpenClip;
	public AudioClip riskWinClip;
	public AudioClip riskLoseClip;

	public static AudioManager Instance { get { return instance; } }

	private static AudioManager instance;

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
		if (instance != this) return;

		ApplySoundMute(IsSoundEnabled());
		musicSource.clip = musicClip;
		musicSource.loop = true;
		musicSource.mute = !IsMusicEnabled();
		if (IsMusicEnabled())
		{
			musicSource.Play();
		}
	}

	public bool IsMusicEnabled()
	{
		return PreferencesManager.Instance.IsMusicOn();
	}

	public void SetMusicEnabled(bool val)
	{
		PreferencesManager.Instance.SetMusicOn(val);
		musicSource.mute = !val;
		// Music switched on after a start with music off has not been played yet.
		if (val && !musicSource.isPlaying && musicSource.clip != null)
		{
			musicSource.Play();
		}
	}

	public bool IsSoundEnabled()
	{
		return PreferencesManager.Instance.IsSoundOn();
	}

	public void SetSoundEnabled(bool val)
	{
		PreferencesManager.Instance.SetSoundOn(val);
		ApplySoundMute(val);
	}

	public void PlayButtonTap()
	{
		PlayEffect(buttonTapClip);
	}

	public void PlayAutoOn()
	{
		PlayEffect(autoOnClip);
	}

	public void PlayAutoOff()
	{
		PlayEffect(autoOffClip);
	}

	public void PlayMaxBetButton()
	{
		PlayEffect(maxBetButtonClip);
	}

	public void PlayPaytableList()
	{
		PlayEffect(paytableListClip);
	}

	public void PlayReelSpin()
	{
		if (reelSpinClip == null || !IsSoundEnabled()) return;

		reelSource.clip = reelSpinClip;
		reelSource.loop = true;
		reelSource.Play();
	}

	/// <summary>
	/// Returns the clip's length in seconds (0 without a clip), also with sound off, so the win
	/// display keeps the same pace.
	/// </summary>
	public float PlayLineWin(uint symbol)
	{
		AudioClip clip = null;
		if (lineWinClips != null && symbol < lineWinClips.Length)
		{
			clip = lineWinClips[symbol];
		}
		return PlayEffect(clip);
	}

	public float PlayShortLineWin()
	{
		return PlayEffect(shortLineWinClip);
	}

	public void PlayLineOfFiveWin()
	{
		PlayEffect(lineOfFiveWinClip);
	}

	public float PlayScatterWin(uint symbol)
	{
		return PlayEffect(scatterWinClip);
	}

	public void PlayFreeSpinsEnd()
	{
		PlayEffect(freeSpinsEndClip);
	}

	public void PlayInstantBonusWin()
	{
		PlayEffect(instantBonusWinClip);
	}

	public void PlayInstantBonusBang()
	{
		PlayEffect(instantBonusBangClip);
	}

	public void PlayInstantBonusCoins()
	{
		PlayEffect(instantBonusCoinsClip);
	}

	public void PlayRiskButton()
	{
		PlayEffect(riskButtonClip);
	}

	public void PlayRiskCardOpen()
	{
		PlayEffect(riskCardOpenClip);
	}

	public void PlayRiskWin()
	{
		PlayEffect(riskWinClip);
	}

	public void PlayRiskLose()
	{
		PlayEffect(riskLoseClip);
	}

	/// <summary>
	/// Stops the reel loop and the effects still sounding, such as line wins.
	/// </summary>
	public void StopGameplaySFXes()
	{
		reelSource.Stop();
		sfxSource.Stop();
	}

	private float PlayEffect(AudioClip clip)
	{
		if (clip == null) return 0f;

		if (IsSoundEnabled())
		{
			sfxSource.PlayOneShot(clip);
		}
		return clip.length;
	}

	private void ApplySoundMute(bool soundOn)
	{
		sfxSource.mute = !soundOn;
		reelSource.mute = !soundOn;
	}
}

} // namespace SolleLor
