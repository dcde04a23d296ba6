using UnityEngine;
using UnityEngine.UI;

namespace SolleLor
{
	/**
	 * @class BalancePanel
	 * @extends MonoBehavior
	 * @desc Balance UI component
	*/
	public class BalancePanel : MonoBehaviour
	{
        /**
		 * @desc Balance amount text component
		 * @memberof BalancePanel
		*/
        public Text balanceTF;
        /**
		 * @desc Store button component
		 * @memberof BalancePanel
		*/
        public Button storeButton;

        /**
		 * @desc Sets balance amount value
		 * @param value Amount
		 * @memberof BalancePanel
		*/
		public void SetBalance (long value)
		{
			// The balance is shown with digits grouped in threes by Numbers.SplitNumberBy3Digits.
			balanceTF.text = Numbers.SplitNumberBy3Digits (value);
		}

        /**
		 * @desc Static store actions handler
		 * @param dialog Dialog that triggered the action
		 * @memberof BalancePanel
		*/
		public static void OnStore (Dialog dialog = null)
		{
			// This is static with an optional Dialog parameter so it matches
			// Dialog.DialogButtonHandler and can be passed as a dialog action. ShowStore may
			// return null and open nothing while a free-spins popup is shown.
			AudioManager.Instance.PlayButtonTap ();

			DialogManager.Instance.ShowStore ();
		}

        /**
		 * @desc Store buttun press handler
		 * @memberof BalancePanel
		*/
		public void OnStoreButton ()
		{
			OnStore ();
		}

        /**
		 * @desc Disables store button
		 * @memberof BalancePanel
		*/
        public void DisableButton()
        {
            storeButton.interactable = false;
        }

        /**
		 * @desc Enables store button
		 * @memberof BalancePanel
		*/
        public void EnableButton()
        {
            storeButton.interactable = true;
        }
	}
}
