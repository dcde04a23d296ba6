using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace SolleLor
{
	/**
	 * @class PaytableController
	 * @extends MonoBehavior
	 * @desc Paytable UI block
	*/
	public class PaytableController : MonoBehaviour
	{
		/**
		 * @desc Privacy policy external link
		 * @ignore
		 * @memberof PaytableController::OnPrivacyPolicy
		*/
		private const string PRIVACY_POLICY_LINK = "http://studio.example/privacy.html";

		/**
		 * @desc Symbol count texts in paytable
		 * @memberof PaytableController
		 */
		public Text[] symbolCounts;
		/**
		 * @desc Symbol win texts in paytable
		 * @memberof PaytableController
		 */
		public Text[] symbolWins;
		/**
		 * @desc Title text component
		 * @memberof PaytableController
		 */
		public Text titleTF;
		/**
		 * @desc Prev page button component
		 * @memberof PaytableController
		 */
		public Button prevPageButton;
		/**
		 * @desc Next page button component
		 * @memberof PaytableController
		 */
		public Button nextPageButton;
		/**
		 * @desc Pages root GameObject
		 * @memberof PaytableController
		 */
		public GameObject pages;
		/**
		 * @desc Navigation markers for current page
		 * @memberof PaytableController
		 */
		public Image[] pageMarkers;
		/**
		 * @desc Sprite for current marker
		 * @memberof PaytableController
		 */
		public Sprite pageActiveSprite;
		/**
		 * @desc Sprite for inactive markers
		 * @memberof PaytableController
		 */
		public Sprite pageInactiveSprite;
		/**
		 * @desc Swipe gesture detector in paytable block
		 * @memberof PaytableController
		 */
		public Swipe swipeDetector;
		/**
		 * @desc Titles for navigablepages
		 * @ignore
		 * @memberof PaytableController
		 * @readonly
		 */
		protected readonly string[] PAGES_TITLES = new string[] {
			"paytable_pays_title",
			"paytable_special_title",
			"paytable_lines0_title",
			"paytable_lines1_title"
		};

		/**
		 * @desc Current page
		 * @ignore
		 * @memberof PaytableController
		 */
		protected int _curPage;
		/**
		 * @desc Animation flag
		 * @ignore
		 * @memberof PaytableController
		 */
		protected bool _isMoving;
		/**
		 * @desc Slider animation time
		 * @ignore
		 * @memberof PaytableController
		 */
		public float listTime= 0.3f;
		/**
		 * @desc Rect transform component for sliding horizontal layout
		 * @ignore
		 * @memberof PaytableController
		 */
		protected RectTransform _pagesRectTransform;
		/**
		 * @desc Pages amount
		 * @ignore
		 * @memberof PaytableController
		 */
		protected const int TOTAL_PAGES = 4;
		/**
		 * @desc Page width in pixels
		 * @ignore
		 * @memberof PaytableController
		 */
		protected const int PAGE_WIDTH = 1280;

		private void Awake ()
		{
			_pagesRectTransform = pages.GetComponent<RectTransform> ();
			UpdateNavigation ();
		}

		private void Update ()
		{
			// The buttons are non-interactable while sliding or at either end, so swipes during an
			// animation or past the edge are ignored.
			if (swipeDetector.SwipeLeft && nextPageButton.interactable) {
				OnList (1);
			} else if (swipeDetector.SwipeRight && prevPageButton.interactable) {
				OnList (-1);
			}
		}

	    /**
		 * @desc Updates symbol wins texts
		 * @memberof PaytableController
		 * @param linesRoutes Win combinations {@see PaymentsController::GetLinesRoutes}
		 */
		public void SetPaytable (Dictionary<uint, long[]> linesRoutes)
		{
			// Array index i is used as the symbol id key, and symbols with no entry keep empty
			// texts.
			for (uint i = 0; i < symbolCounts.Length; i++)
			{
				//Clean
				symbolCounts [i].text = string.Empty;
				symbolWins [i].text = string.Empty;

				if (linesRoutes.ContainsKey (i))
				{
					long[] wins = linesRoutes [i];

					//Fill rows for different length of routes
					for (int j = 0; j < wins.Length; j++)
					{
						// wins[0] is labelled x5, wins[1] is x4, and so on, so the arrays must run
						// from five-of-a-kind downward. For example, a length of 3 gives x5, x4
						// and x3 rows.
						symbolCounts [i].text += "x" + (5 - j);
						symbolWins [i].text += Numbers.SplitNumberBy3Digits (wins [j]);

						if (j < wins.Length - 1)
						{
							symbolCounts [i].text += "\n";
							symbolWins [i].text += "\n";
						}
					}
				}
			}
		}

	    /**
		 * @desc Animate to next or prev page, changes headed markers and button interactable flags
		 * @param dir Direction {1, -1}
		 * @memberof PaytableController
		 */
		public void OnList(int dir)
		{
			if (_isMoving) {
				return;
			}
			// The page index has no bounds check here. Callers rely on the interactable flags to
			// keep it within 0 to 3.
			_curPage += dir;

			_isMoving = true;

			// Pages sit side by side 1280 px apart, so page 2 slides to x = -2560.
			Tween tween = _pagesRectTransform.DOAnchorPosX(-PAGE_WIDTH * _curPage, listTime, false).SetEase (Ease.InOutQuad);
			tween.onComplete += OnMovingComplete;

			// Called with _isMoving set, this disables both buttons until OnMovingComplete
			// re-enables them.
			UpdateNavigation ();

			AudioManager.Instance.PlayPaytableList ();
		}

		public void OnContinue ()
		{
			AudioManager.Instance.PlayButtonTap ();
			this.gameObject.SetActive (false);
		}

		public void OnPrivacyPolicy ()
		{
			Application.OpenURL (PRIVACY_POLICY_LINK);
		}

		/**
		 * @desc Animation handler
		 * @ignore
		 * @memberof PaytableController
		 */
		protected void OnMovingComplete ()
		{
			_isMoving = false;
			UpdateNavigation ();
		}

	    /**
		 * @desc Markers and buttons interactable flags updater
		 * @ignore
		 * @memberof PaytableController
		 */
		protected void UpdateNavigation ()
		{
			titleTF.text = LocalizationManager.Instance.GetText (PAGES_TITLES[_curPage]).ToUpper();
			prevPageButton.interactable = !_isMoving && _curPage > 0;
			nextPageButton.interactable = !_isMoving && _curPage < TOTAL_PAGES - 1;

			for (int i = 0; i < pageMarkers.Length; i++)
			{
				pageMarkers [i].sprite = (i == _curPage) ? pageActiveSprite : pageInactiveSprite;
			}
		}
	}

}
