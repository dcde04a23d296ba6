using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace SolleLor
{
	/**
	 * @class DialogManager
	 * @extends MonoBehavior
	 * @desc UI manager. Is a singleton
	*/
	public class DialogManager : MonoBehaviour
	{
		/**
		 * @desc Delegate for action buttons of windows
		 */
		public delegate void ActionButtonHandler ();
		public Dialog dialogPrefab;
		public FreeSpinsPopup fsStartPopupPrefab;
		public FreeSpinsPopup fsEndPopupPrefab;
		public Image darkPrefab;
		public ShopWindow shopPrefab;

		/**
		 * @desc Generic dialog
		 */
		public enum DialogType
		{
			NOT_ENOUGHT_MONEY,
			EXIT_CONFIRMATION,
			SHOP
		};

		/**
		 * @desc Dialog types for free spins popups
		 */
		public enum FreeSpinsType
		{
			FREE_SPINS_START,
			FREE_SPINS_ADD,
			FREE_SPINS_REST,
			FREE_SPINS_END
		};

		/**
		 * @desc Special area behind dialog to prevent clicks
		 */
		private Image _darkBg;

		/**
		 * @desc Set while the dark bg fades out after a window closed, until a window opens again
		 * @ignore
		 * @memberof DialogManager
		*/
		private bool _darkBgHiding;

		/**
		 * @desc Active popup
		 * {@see ShowFSPopup}
		*/
		private FreeSpinsPopup _popup;

		/**
		 * @desc Shop window
		 * @ignore
		 * @memberof DialogManager
		*/
		private ShopWindow _store;

		/**
		 * @desc Active generic dialog
		 * @ignore
		 * @memberof DialogManager
		*/
		private Dialog _dialog;

		/**
		 * @desc Singleton instance
		 * @ignore
		 * @memberof DialogManager
		*/
		private static DialogManager instance;

		/**
		 * @desc Singleton instance property
		 * @readonly
		 * @memberof DialogManager
		*/
		public static DialogManager Instance
		{
			get { return instance; }
		}

		/**
		 * @desc Created singleton instance, if not exist, destroys existing instance in reverse case.
		 * Generates special dark area to prevent clicks on other UI components.
		 * @ignore
		 * @memberof DialogManager
		*/
		private void Awake ()
		{
			// The first instance becomes the singleton and creates the shared dark background
			// once, hidden. A later duplicate destroys itself and returns before
			// DontDestroyOnLoad, so only the surviving instance persists across scenes.
			if (instance == null)
			{
				instance = this;
				_darkBg = Instantiate (darkPrefab, transform);
				_darkBg.gameObject.SetActive (false);
			}
			else if (instance != this)
			{
				Destroy (this.gameObject);
				return;
			}

			DontDestroyOnLoad (this.gameObject);
		}

		/**
		 * @desc Check for active windows
		 * @return Flag has window
		 * @memberof DialogManager
		*/
		public bool HasDialogs ()
		{
			// A closed window's field is cleared at once. Unity's overloaded null check treats
			// destroyed objects as null, so windows removed with Destroy stop counting here too.
			return _dialog != null || _store != null || _popup != null;
		}

		/**
		 * @desc Special hotkey for Escape pressed in unity scenes. Provokes close actions for existing Generic Dialog or Store
		 * @memberof DialogManager
		*/
		public void EscapeFromDialog ()
		{
			// A generic dialog takes precedence over the store. Free-spins popups are never closed
			// by Escape.
			if (_dialog != null) {
				_dialog.OnCloseButton ();
			} else if (_store != null) {
				_store.OnClose ();
			}
		}

		/**
		 * @desc Show shop
		 * @memberof DialogManager
		 * @return Shop instance
		*/
		public ShopWindow ShowStore ()
		{
			//Check other windows
			if (_dialog != null)
			{
				// The generic dialog is removed even when the method then returns early for an
				// open store or popup.
				Destroy (_dialog.gameObject);
			}

			//Stop if store is shown
			if (_store != null)
			{
				return _store;
			}

			//Stop if popup is shown
			if (_popup != null)
			{
				// A free-spins popup blocks the store, and callers get null in that case.
				return null;
			}

			//Open dark bg
			if (!_darkBg.IsActive () || _darkBgHiding)
			{
				// Alpha is reset to 0 so the background fades in from transparent to 0.85 over 0.2
				// s. This only happens when it is hidden or fading out after a closed window, so
				// a background shown for an open window is not faded again.
				Color color = _darkBg.color;
				color.a = 0;
				_darkBg.color = color;
				_darkBg.gameObject.SetActive (true);
                _darkBg.DOFade(0.85f, 0.2f);
				_darkBgHiding = false;
			}

			//Create instance and setup vars
			_store = Instantiate (shopPrefab, transform);
			_store.OnCloseButtonHandler = OnCloseStore;
			_store.DarkBg = _darkBg;

			return _store;
		}

		/**
		 * @desc External store close handler. Closes dark bg and executes clear actions
		 * @param store Closed store instance
		 * @memberof DialogManager
		*/
		public void OnCloseStore (ShopWindow store)
		{
			// The window is hidden and stops counting at once, but it and the background are only
			// torn down after the 0.2 s fade-out finishes, the background only if no window opened
			// meanwhile.
			store.gameObject.SetActive (false);
			_store = null;
			_darkBgHiding = true;
            store.DarkBg.DOFade(0, 0.2f);
            
            StartCoroutine(OnDarkBgStoreDisappeared(store));
		}

		/**
		 * @desc Coroutine for aftert darkBG dispapeared action, for Shop
		 * @param store {@see DialogManager::OnCloseStore}
		 * @memberof DialogManager
		*/
		protected IEnumerator OnDarkBgStoreDisappeared (ShopWindow store)
		{
			// This wait must match the 0.2 s fade duration, or the background would vanish
			// mid-fade.
			yield return new WaitForSeconds (0.2f);
			if (_darkBgHiding)
			{
				store.DarkBg.gameObject.SetActive (false);
			}
			Destroy (store.gameObject);
		}

		/**
		 * @desc FreeSpins popup.
		 * @param type Popup type {@see DialogManager::FreeSpinsType}
		 * @param number Number (winSumm or 5SymbolAmount)
		 * @param action Action button handler {@see FreeSpinsPopup::FreeSpinsAction}
		 * @returns Popup instance
		 * @memberof DialogManager
		*/
		public FreeSpinsPopup ShowFSPopup (FreeSpinsType type, long number, FreeSpinsPopup.FreeSpinsAction action)
		{
			//Check other windows
			if (_dialog != null)
			{
				// A new free-spins popup replaces any dialog, store or earlier popup.
				Destroy (_dialog.gameObject);
			}

			if (_store != null)
			{
				Destroy (_store.gameObject);
			}

			if (_popup != null)
			{
				Destroy (_popup.gameObject);
			}

			//Open dark bg
			if (!_darkBg.IsActive () || _darkBgHiding)
			{
				Color color = _darkBg.color;
				color.a = 0;
				_darkBg.color = color;
				_darkBg.gameObject.SetActive (true);
                _darkBg.DOFade(0.85f, 0.2f);
				_darkBgHiding = false;
			}

			//Create instance according to type
			switch (type)
			{
				// Only the end popup uses the number as a win sum. The other types cast it to int
				// as a spin count.
				case FreeSpinsType.FREE_SPINS_END:
					_popup = Instantiate (fsEndPopupPrefab, transform);
					_popup.SetWinSumm (number);
					break;
				case FreeSpinsType.FREE_SPINS_ADD:
					_popup = Instantiate (fsStartPopupPrefab, transform);
					_popup.SetFSAmount ((int)number);
					_popup.SetTopInfo (LocalizationManager.Instance.GetText ("free_spins_add_popup_top"));
					break;
				case FreeSpinsType.FREE_SPINS_REST:
					_popup = Instantiate (fsStartPopupPrefab, transform);
					_popup.SetFSAmount ((int)number);
					_popup.SetTopInfo (LocalizationManager.Instance.GetText ("free_spins_restore_popup_top"));
					break;
				default:
					_popup = Instantiate (fsStartPopupPrefab, transform);
					_popup.SetFSAmount ((int)number);
					_popup.SetTopInfo (LocalizationManager.Instance.GetText ("free_spins_start_popup_top"));
					break;
			}

			//Setup vars
			_popup.Type = type;
			_popup.Action = action;
			_popup.OnCloseButtonHandler = OnCloseFSPopup;
			_popup.DarkBg = _darkBg;

			//Animation
			_popup.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			if (type == FreeSpinsType.FREE_SPINS_END) {
                _popup.transform.DOScale(1f, 0.8f).SetEase(Ease.OutElastic);
			} else {
                _popup.transform.DOScale(1f, 0.8f).SetEase(Ease.OutBounce);
			}

			return _popup;
		}

		/**
		 * @desc External FreeSpins popup close handler. Closes dark bg and executes clear actions
		 * @param popup Closed popup instance
		 * @memberof DialogManager
		*/
		public void OnCloseFSPopup (FreeSpinsPopup popup)
		{
			popup.gameObject.SetActive (false);
			_popup = null;
			_darkBgHiding = true;
            popup.DarkBg.DOFade(0, 0.2f);

            StartCoroutine(OnDarkBgDisappeared(popup));
		}

		/**
		 * @desc Coroutine for aftert darkBG dispapeared action, for FreeSpins popup
		 * @param store {@see DialogManager::OnCloseFSPopup}
		 * @memberof DialogManager
		*/
		protected IEnumerator OnDarkBgDisappeared (FreeSpinsPopup popup)
		{
			yield return new WaitForSeconds (0.2f);
			if (_darkBgHiding)
			{
				popup.DarkBg.gameObject.SetActive (false);
			}
			Destroy (popup.gameObject);
		}

		/**
		 * @desc Generic dialog factory
		 * @param type One from {@see DialogManager::DialogType}
		 * @param handlers Array of DialogButtonHandler. Allow to pass actions for
		 * confirmations or reactions on callbacks. @{see Dialog::DialogButtonHandler}
		 * @memberof DialogManager
		*/
		public void ShowDialog (DialogType type, params Dialog.DialogButtonHandler[] handlers)
		{
			//Check other windows
			if (_dialog != null)
			{
				//Protection from duplication
				if (_dialog.Type == type)
				{
					return;
				}

				Destroy (_dialog.gameObject);
			}

			if (_store != null)
			{
				Destroy (_store.gameObject);
			}

			// An open free-spins popup suppresses the dialog, but the store has already been
			// destroyed by this point.
			if (_popup != null)
			{
				return;
			}

			_dialog = Instantiate (dialogPrefab, transform);

			//Open dark bg
			if (!_darkBg.IsActive () || _darkBgHiding)
			{
				Color color = _darkBg.color;
				color.a = 0;
				_darkBg.color = color;
				_darkBg.gameObject.SetActive (true);
                _darkBg.DOFade(0.85f, 0.2f);
				_darkBgHiding = false;

				_dialog.gameObject.SetActive (true);
			}

			//Unused elements
			_dialog.bigButton.gameObject.SetActive (false);
			_dialog.closeButton.gameObject.SetActive (false);
			_dialog.redButton.gameObject.SetActive (false);
			_dialog.greenButton.gameObject.SetActive (false);

			//Setup vars
			_dialog.darkBg = _darkBg;
			_dialog.Type = type;

			//Create according to type
			switch (type)
			{
				case DialogType.NOT_ENOUGHT_MONEY:
					//Show needed
					_dialog.bigButton.gameObject.SetActive (true);
					_dialog.closeButton.gameObject.SetActive (true);

					//Create text
					_dialog.SetTitle (LocalizationManager.Instance.GetText ("dialog_not_enough_money_title").ToUpper ());
					_dialog.SetDescription (LocalizationManager.Instance.GetText ("dialog_not_enough_money_description"));
					_dialog.SetBigButtonText (LocalizationManager.Instance.GetText ("dialog_not_enough_money_button").ToUpper ());
					//Handlers
					_dialog.OnCloseButtonHandler = OnCloseDialog;
					// Only the first handler is used. It runs from the big button after the dialog
					// has been closed.
					if (handlers != null && handlers.Length > 0)
					{
						_dialog.OnActionButtonHandler = handlers [0];
					}
					break;
				case DialogType.EXIT_CONFIRMATION:
					//Show needed
					_dialog.redButton.gameObject.SetActive (true);
					_dialog.greenButton.gameObject.SetActive (true);

					//Create text
					_dialog.SetTitle (LocalizationManager.Instance.GetText ("dialog_exit_confirmation_title").ToUpper ());
					_dialog.SetDescription (LocalizationManager.Instance.GetText ("dialog_exit_confirmation_description"));
					_dialog.SetRedButtonText (LocalizationManager.Instance.GetText ("dialog_yes_button").ToUpper ());
					_dialog.SetGreenButtonText (LocalizationManager.Instance.GetText ("dialog_cancel_button").ToUpper ());
					//Handlers
					_dialog.OnCloseButtonHandler = _dialog.OnGreenButtonHandler = OnCloseDialog;
					if (handlers != null && handlers.Length > 0)
					{
						_dialog.OnRedButtonHandler = handlers [0];
					}
					break;
			}
		}

		/**
		 * @desc External generic dialog close handler. Closes dark bg and executes clear actions
		 * @param dialog Closed dialog instance
		 * @memberof DialogManager
		*/
		public void OnCloseDialog (Dialog dialog)
		{
			dialog.gameObject.SetActive (false);
			_dialog = null;
			_darkBgHiding = true;
            dialog.darkBg.DOFade (0, 0.2f);
            StartCoroutine (OnDarkBgDisappeared (dialog));
		}

		/**
		 * @desc Coroutine for aftert darkBG dispapeared action, for Generic dialog
		 * @param store {@see DialogManager::OnCloseDialog}
		 * @memberof DialogManager
		*/
		protected IEnumerator OnDarkBgDisappeared (Dialog dialog)
		{
			yield return new WaitForSeconds (0.2f);
			if (_darkBgHiding)
			{
				dialog.darkBg.gameObject.SetActive (false);
			}
			Destroy (dialog.gameObject);
		}
	}
}
