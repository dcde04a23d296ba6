/*
 * Shows one of two buttons for music and one of two for sound to match AudioManager's state, and
 * passes toggles on to AudioManager. _inited is set only after Awake's initial sync, so that sync
 * plays no tap sound while later presses do.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor
{
public class SoundControlPanel : MonoBehaviour
{
	public Button musicEnabledButton;
	public Button musicDisabledButton;

	public Button soundEnabledButton;
	public Button soundDisabledButton;

	private bool _inited;

	void Awake()
	{
		SetMusicEnabled(AudioManager.Instance.IsMusicEnabled());
		SetSoundEnabled(AudioManager.Instance.IsSoundEnabled());
		_inited = true;
	}

	public void SetMusicEnabled(bool val)
	{
		// The enabled and disabled buttons get opposite states, so exactly one of each pair is
		// visible.
		musicEnabledButton.gameObject.SetActive(val);
		musicDisabledButton.gameObject.SetActive(!val);
		AudioManager.Instance.SetMusicEnabled(val);
		if (_inited)
		{
			AudioManager.Instance.PlayButtonTap();
		}
	}

	public void SetSoundEnabled(bool val)
	{
		soundEnabledButton.gameObject.SetActive(val);
		soundDisabledButton.gameObject.SetActive(!val);
		AudioManager.Instance.SetSoundEnabled(val);
		if (_inited)
		{
			AudioManager.Instance.PlayButtonTap();
		}
	}
}

}
