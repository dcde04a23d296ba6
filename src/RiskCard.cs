/*
 * Animates a risk card. TurnOver squashes the card horizontally, swaps in typeSprites[nextType] at
 * the midpoint, then stretches it back and raises TurnOverComplete. ChangeForRound shrinks and
 * fades the card, resets it to the closed sprite, then grows and fades it back in, raising the
 * same event. Each phase lasts half of turnOverTime.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolleLor
{
	public class RiskCard : MonoBehaviour
	{
		/// <summary>
		/// Index of the face-down sprite in typeSprites. The nextType passed to TurnOver indexes
		/// the same array.
		/// </summary>
		public const int TYPE_CLOSED = 0;

		public Sprite[] typeSprites;

		private Image _image;
		private int _curType;

		public float turnOverTime = 0.5f;

		public delegate void TurnOverCompleteHandler();
		public event TurnOverCompleteHandler TurnOverComplete;

		private void Start()
		{
			_image = GetComponent<Image>();
			_curType = TYPE_CLOSED;
		}

		public void TurnOver(int nextType)
		{
			_curType = nextType;

			Tweener tween = gameObject.transform.DOScaleX(0.01f, turnOverTime/2f).SetEase(Ease.InQuad);
			tween.onComplete = OnHalfComplete;
		}

		private void OnHalfComplete()
		{
			_image.sprite = typeSprites[_curType];

			Tweener tween = gameObject.transform.DOScaleX(1f, turnOverTime/2f).SetEase(Ease.OutQuad);
			tween.onComplete = OnComplete;
		}

		private void OnComplete()
		{
			if (TurnOverComplete != null)
			{
				TurnOverComplete();
			}
		}

		public void ChangeForRound()
		{
			Tweener tween = gameObject.transform.DOScale(0.01f, turnOverTime/2f).SetEase(Ease.OutQuad);
			_image.DOFade(0f, turnOverTime / 2f).SetEase(Ease.OutQuad);
			tween.onComplete = OnDisappearComplete;
		}

		public void OnDisappearComplete()
		{
			_image.sprite = typeSprites[TYPE_CLOSED];

			Tweener tween = gameObject.transform.DOScale(1f, turnOverTime / 2f).SetEase(Ease.InQuad);
			_image.DOFade(1f, turnOverTime / 2f).SetEase(Ease.InQuad);
			tween.onComplete = OnComplete;
		}
	}
}
