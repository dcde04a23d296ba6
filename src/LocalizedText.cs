/*
 * Fills the Text component on the same object with the localized string for textKey, upper-cased
 * if isUpperCase is set, and refreshes it whenever the locale changes. If the manager is not ready
 * at Start, Update polls until it is and then fills the text once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor {
public class LocalizedText : MonoBehaviour {

	public string textKey;
    public bool isUpperCase;
	private Text _textComponent;
	private bool _waitingForManager;

	// Use this for initialization
	void Start () 
	{
		this._textComponent = this.GetComponent <Text>();
		// The handler is removed again in OnDestroy.
		LocalizationManager.Instance.OnLocaleChanged += SetLocalizedText;
		if (LocalizationManager.Instance.IsReady())
		{
			SetLocalizedText();
		} else {
			_waitingForManager = true;
		}
	}

	void OnDestroy()
	{
		LocalizationManager.Instance.OnLocaleChanged -= SetLocalizedText;
	}

	void Update()
	{
		if (_waitingForManager)
		{
			if (LocalizationManager.Instance.IsReady())
			{
				SetLocalizedText();
				_waitingForManager = false;
			}
		}
	}

	private void SetLocalizedText()
	{
		// If the object has no Text component, nothing is set.
		if (this._textComponent)
		{
            _textComponent.text = LocalizationManager.Instance.GetText(textKey);
            if (isUpperCase)
                _textComponent.text = _textComponent.text.ToUpper();
		}
	}
}

} // namespace SolleLor
