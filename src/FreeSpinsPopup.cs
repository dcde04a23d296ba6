using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

namespace SolleLor
{
	/**
	 * @class FreeSpinsPopup
	 * @extends MonoBehavior
	 * @desc FreeSpins popup {@see DialogManager::ShowFSPopup}
	 * {@see DialogManager::FreeSpinsType}
	*/
	public class FreeSpinsPopup : MonoBehaviour
	{
	    /**
		 * @desc Delegate for buttons with action
		 * @memberof FreeSpinsPopup
		 */
		public delegate void FreeSpinsAction();
		/**
		 * @desc Delegate for top buttons actions
		 * @memberof FreeSpinsPopup
		 */
		public delegate void FreeSpinsButtonHandler (FreeSpinsPopup popup);

		/**
		 * @desc Win summ value component
		 * @memberof FreeSpinsPopup
		*/
		public Text winSummTF;
		/**
		 * @desc FreeSpins amount value component
		 * @memberof FreeSpinsPopup
		*/
		public Text fsAmountTF;
		/**
		 * @desc Header text component
		 * @memberof FreeSpinsPopup
		*/
		public Text topTF;
		/**
		 * @desc Coin image component
		 * @memberof FreeSpinsPopup
		*/
		public Image coin;
		/**
		 * @desc Left side images with stars
		 * @memberof FreeSpinsPopup
		*/
		public Image[] leftStars;
		/**
		 * @desc Right side images with stars
		 * @memberof FreeSpinsPopup
		*/
		public Image[] rightStars;
		/**
		 * @desc Close action handler {
		 * @memberof FreeSpinsPopup
		*/
		public FreeSpinsButtonHandler OnCloseButtonHandler { get; set; }
		/**
		 * @desc Action to execute (only for Start and Restore types)
		 * @memberof FreeSpinsPopup
		*/
		public FreeSpinsAction Action { get; set; }
		/**
		 * @desc Reference to dark bg component
		 * @memberof FreeSpinsPopup
		*/
        public Image DarkBg { get; set; }
		/**
		 * @desc popup type {@see DialogManager::FreeSpinsType}
		 * @memberof FreeSpinsPopup
		*/
		public DialogManager.FreeSpinsType Type { get; set; }

		private void Start ()
		{
			// The first star pulse starts 0.3 s after the popup appears.
			Invoke ("AnimateStars", 0.3f);
		}

		/**
		 * @desc Dispose tweens and invokes
		 * @ignore
		 * @memberof FreeSpinsPopup
		*/
		private void OnDestroy ()
		{
			for (int i = 0; i < leftStars.Length; i++)
			{
				DOTween.Kill (leftStars [i].transform);
			}

			for (int i = 0; i < rightStars.Length; i++)
			{
				DOTween.Kill (rightStars [i].transform);
			}

			CancelInvoke ("AnimateStars");
		}

		/**
		 * @desc Animate function for stars
		 * @ignore
		 * @memberof FreeSpinsPopup
		*/
		private void AnimateStars ()
		{
			// Once the popup is hidden (during close), the star loop stops rescheduling itself.
			if (!gameObject.activeSelf)
			{
				return;
			}

			// Delays are staggered by 0.1 s with a 0.5 s gap between sides. For example, with 3
			// stars per side: left at 0.2/0.3/0.4 s, right at 1.0/1.1/1.2 s, and the next cycle
			// after 2.3 to 3.3 s.
			float time = 0.2f;

			for (int i = 0; i < leftStars.Length; i++)
			{
				StartCoroutine (AnimateStar (time, leftStars [i]));
				time += 0.1f;
			}

			time += 0.5f;

			for (int i = 0; i < rightStars.Length; i++)
			{
				StartCoroutine (AnimateStar (time, rightStars [i]));
				time += 0.1f;
			}

			Invoke ("AnimateStars", time + 1 + Random.value * 1f);
		}

		/**
		 * @desc Animation for stars pulse
		 * @ignore
		 * @memberof FreeSpinsPopup::AnimateStars
		*/
		private IEnumerator AnimateStar (float delay, Image star)
		{
			yield return new WaitForSeconds (delay);

			Tween tween = star.transform.DOScale (1.25f, 0.2f).SetEase (Ease.InOutQuad);
			// Each pulse scales a star to 1.25 and back, two 0.2 s halves totalling 0.4 s.
			tween.SetLoops (2, LoopType.Yoyo);
		}

		/**
		 * @desc Close button handler
		 * @memberof FreeSpinsPopup
		*/
		public void OnActionButton()
		{
			// The popup closes before the action runs, mirroring Dialog.
			if (OnCloseButtonHandler != null)
			{
				OnCloseButtonHandler (this);
			}

			if (Action != null)
			{
				Action ();
			}

			AudioManager.Instance.PlayButtonTap ();
		}

		/**
		 * @desc Win summ setter
		 * @memberof FreeSpinsPopup
		*/
		public void SetWinSumm (long value)
		{
			// A prefab may lack some text fields (the start and end prefabs show different
			// values), so missing ones are skipped.
			if (winSummTF == null)
			{
				return;
			}

			winSummTF.text = Numbers.SplitNumberBy3Digits (value);
		}
		/**
		 * @desc FreeSpins amount setter
		 * @memberof FreeSpinsPopup
		*/
		public void SetFSAmount (int value)
		{
			if (fsAmountTF == null)
			{
				return;
			}

			fsAmountTF.text = value.ToString ();
		}
		/**
		 * @desc Top text setter
		 * @memberof FreeSpinsPopup
		*/
		public void SetTopInfo (string value)
		{
			if (topTF == null)
			{
				return;
			}

			topTF.text = value;
		}
	}
}
