using UnityEngine;
using DG.Tweening;
using TMPro;

namespace SolleLor
{
    /**
	 * @class BigWinMessage
	 * @extends MonoBehavior
	 * @desc Animated BigWin banner
	*/
	public class BigWinMessage : MonoBehaviour
	{
		/**
		 * @desc Banner particles
		 * @memberof BigWinMessage
		*/
		public ParticleSystem particles;
		/**
		 * @desc Text gameobject
		 * @memberof BigWinMessage
		*/
        public GameObject descTFObject;
        /**
		 * @desc Animation time in seconds
		 * @memberof BigWinMessage
		*/
        private const float ANIMATION_TIME = 0.5f;
		/**
		 * @desc Idle time in seconds
		 * @memberof BigWinMessage
		*/
        private const float IDLE_TIME = 0.8f;

		/**
		 * @desc Text component
		 * @ignore
		 * @memberof BigWinMessage
		*/
        private TextMeshProUGUI _descTF;
        /**
		 * @desc Rect transform component
		 * @ignore
		 * @memberof BigWinMessage
		*/
        private RectTransform _rectTransform;
        /**
		 * @desc Animation complete flag
		 * @ignore
		 * @memberof BigWinMessage
		*/
        private bool _completed = true;

        private void Awake()
        {
            _descTF = descTFObject.GetComponent<TextMeshProUGUI>();
            _rectTransform = GetComponent<RectTransform>();
        }

        public void Reset ()
		{
			// At -280 the banner is in its hidden resting position. Play and the hide tween both
			// use the same value.
			_rectTransform.anchoredPosition = new Vector2 (_rectTransform.anchoredPosition.x, -280f);
		}

        public void SetText(string text)
        {
            _descTF.text = text;
        }

        /**
         * @desc Plays animation
         * @param particlesGo
         * @param autoHide
         * @memberof BigWinMessage
         */
        public void Play (bool particlesGo = true, bool autoHide = true)
		{
			if (particlesGo) {
				particles.Stop ();
				particles.Clear ();
				particles.Play ();
			}

			// Play can be called before Awake has run, so the transform is fetched lazily here.
			if (_rectTransform == null) {
				_rectTransform = GetComponent<RectTransform> ();
			}

			// A hide still scheduled or running from an earlier Play must not hide this banner.
			CancelInvoke ("Complete");
			DOTween.Kill (_rectTransform);
			_rectTransform.anchoredPosition = new Vector2 (_rectTransform.anchoredPosition.x, -280f);

			// The banner slides up from -280 to -130 over 0.5 s.
			_rectTransform.DOAnchorPosY (-130f, ANIMATION_TIME, false).SetEase (Ease.OutBounce);

			_completed = false;

			if (autoHide) {
				// With auto-hide, Complete fires after 0.5 + 0.8 = 1.3 s, once the show animation
				// plus the idle time have elapsed.
				Invoke ("Complete", ANIMATION_TIME + IDLE_TIME);
			}
		}

        public void Complete ()
		{
			// This makes repeated calls harmless, so a manual Complete and the scheduled one do
			// not both start a hide.
			if (_completed) {
				return;
			}

			// The show tween is killed first so it cannot keep moving the banner against the hide
			// tween.
			DOTween.Kill (_rectTransform);

			// The banner hides in half the show time (0.25 s) and is snapped back to -280 when
			// finished.
			Tween hideTween = _rectTransform.DOAnchorPosY (-280f, ANIMATION_TIME * 0.5f, false).SetEase (Ease.InBack);
			hideTween.onComplete += OnAnimationComplete;

			_completed = true;
		}

		private void OnAnimationComplete ()
		{
			Reset ();
		}
	}
}
