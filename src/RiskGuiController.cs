/*
 * Drives the display side of a card gamble: info and win texts, six choice buttons plus take-win
 * and info, round markers and a strip of past cards. Codes 1–4 name single suits and 5–6 name the
 * red and black pairs; history holds only suit codes. Enable and Disable switch every button
 * together with the balance panel's button, and the IsEnabled setter goes through them.
 * AddToHistory shifts visible history cards one slot along with a move tween, then ShowLastCard
 * draws the new card in slot 0 after a 0.3 s delay, reading it from _lastCard.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor {
	public class RiskGuiController : MonoBehaviour {
		/// <summary>
		/// Codes 1–4 are the only values that get a sprite in the history strip; 5 and 6 are shown
		/// in ShowChoice as two suit cards.
		/// </summary>
		public const int CHOICE_HEARTS = 1;
		public const int CHOICE_DIAMONDS = 2;
		public const int CHOICE_SPADES = 3;
		public const int CHOICE_CLUBS = 4;
		public const int CHOICE_RED = 5;
		public const int CHOICE_BLACK = 6;

		public Text infoTF;
		public Text yourChoiceTF;
		public Text orTF;
		public Text nowWinTF;
		public Text willbeX2WinTF;
		public Text willbeX4WinTF;
		public Text historyTF;

		public Button redButton;
		public Button blackButton;
		public Button heartsButton;
		public Button diamondsButton;
		public Button spadesButton;
		public Button clubsButton;
		public Button takeWinButton;
		public Button infoButton;

		public BalancePanel balancePanel;

		public Image choiceCard1;
		public Image choiceCard2;

		public Image[] roundItems;
		public Sprite activeRoundSprite;
		public Sprite inactiveRoundSprite;

		public Sprite heartsSprite;
		public Sprite diamondsSprite;
		public Sprite spadesSprite;
		public Sprite clubsSprite;

		public Image[] historyCards;
		/// <summary>
		/// Local x that ShowLastCard gives card 0, because the full-strip path moves card 0 to the
		/// last slot's position first.
		/// </summary>
		public float firstCardX;

		/// <summary>
		/// Card code held between AddToHistory and the delayed ShowLastCard.
		/// </summary>
		private int _lastCard;
		/// <summary>
		/// The setter never assigns _enabled itself; Enable and Disable do, so the getter reports
		/// whichever of them ran last.
		/// </summary>
		public bool IsEnabled {
			get { return _enabled; }
			set {
				if(value) {
					Enable();
				} else {
					Disable();
				}
			}
		}

		private bool _enabled;

		/// <summary>
		/// force sets the texts transparent at once instead of fading them.
		/// </summary>
		private void Start() {
			SetInfoVisibility(false, true);
			SetNowWinVisibility(false, true);
			HideChoice();
		}

		public void Disable() {
			_enabled = false;

			redButton.interactable = infoButton.interactable = takeWinButton.interactable =
				clubsButton.interactable = spadesButton.interactable = diamondsButton.interactable =
				heartsButton.interactable = blackButton.interactable = false;
			balancePanel.DisableButton();
		}

		public void Enable() {
			_enabled = true;

			redButton.interactable = infoButton.interactable = takeWinButton.interactable =
				clubsButton.interactable = spadesButton.interactable = diamondsButton.interactable =
				heartsButton.interactable = blackButton.interactable = true;
			balancePanel.EnableButton();
		}

		public void SetBalance(long value) {
			balancePanel.SetBalance(value);
		}

		public void SetWins(long curWin) {
			// The X2 and X4 lines get twice and four times the current win, e.g. 150 gives 300 and
			// 600.
			nowWinTF.text = LocalizationManager.Instance.GetText("risk_now_amount", new[] { Numbers.SplitNumberBy3Digits(curWin) });
			willbeX2WinTF.text = LocalizationManager.Instance.GetText("risk_gamble_amount", new[] { Numbers.SplitNumberBy3Digits(curWin*2) });
			willbeX4WinTF.text = LocalizationManager.Instance.GetText("risk_gamble_amount", new[] { Numbers.SplitNumberBy3Digits(curWin*4) });
		}

		public void SetTotalWin(long totalWin) {
			nowWinTF.text = LocalizationManager.Instance.GetText("risk_total_win", new[] { Numbers.SplitNumberBy3Digits(totalWin) });
			// Clearing the gamble lines leaves only the total on screen.
			willbeX2WinTF.text = string.Empty;
			willbeX4WinTF.text = string.Empty;
		}

		public void SetInfo(string text) {
			// text is a localization key, looked up with no format arguments.
			infoTF.text = LocalizationManager.Instance.GetText(text, null);
		}

		public void SetInfoVisibility(bool val, bool force = false) {
			// force sets alpha immediately and keeps the RGB; otherwise alpha tweens over 0.5 s.
			if(force) {
				infoTF.color = new Color(infoTF.color.r, infoTF.color.g, infoTF.color.b, (val ? 1f : 0));
				return;
			}
			infoTF.DOFade((val ? 1f : 0), 0.5f);
		}

		public void SetNowWinVisibility(bool val, bool force = false) {
			if(force) {
				nowWinTF.color = new Color(nowWinTF.color.r, nowWinTF.color.g, nowWinTF.color.b, (val ? 1f : 0));
				return;
			}
			nowWinTF.DOFade((val ? 1f : 0), 0.5f);
		}

		public void HideChoice() {
			yourChoiceTF.gameObject.SetActive(false);
			orTF.gameObject.SetActive(false);
			choiceCard1.gameObject.SetActive(false);
			choiceCard2.gameObject.SetActive(false);
		}

		public void ShowChoice(int choice) {
			yourChoiceTF.gameObject.SetActive(true);
			choiceCard1.gameObject.SetActive(true);
			// A colour choice shows two cards joined by the "or" text: red as hearts and diamonds,
			// black as spades and clubs.
			if(choice == CHOICE_RED || choice == CHOICE_BLACK) {
				orTF.gameObject.SetActive(true);
				choiceCard2.gameObject.SetActive(true);
				if(choice == CHOICE_RED) {
					choiceCard1.sprite = heartsSprite;
					choiceCard2.sprite = diamondsSprite;
				} else {
					choiceCard1.sprite = spadesSprite;
					choiceCard2.sprite = clubsSprite;
				}
			} else {
				orTF.gameObject.SetActive(false);
				choiceCard2.gameObject.SetActive(false);
				// A code with no case here leaves choiceCard1 showing its previous sprite.
				switch(choice) {
					case CHOICE_HEARTS:
						choiceCard1.sprite = heartsSprite;
						break;
					case CHOICE_DIAMONDS:
						choiceCard1.sprite = diamondsSprite;
						break;
					case CHOICE_SPADES:
						choiceCard1.sprite = spadesSprite;
						break;
					case CHOICE_CLUBS:
						choiceCard1.sprite = clubsSprite;
						break;
				}
			}
		}

		public void SetRound(int number) {
			for(var i = 0; i < roundItems.Length; i++) {
				// Markers up to and including number are active; those before it shrink and fade
				// to 0.75. E.g. number 2 with five markers: 0 and 1 are active and small, 2 is
				// active at full size, 3 and 4 are inactive at full size.
				roundItems[i].sprite = (i <= number ? activeRoundSprite : inactiveRoundSprite);
				if(i < number) {
					roundItems[i].DOFade(0.75f, 0.5f);
					roundItems[i].transform.DOScale(0.75f, 0.5f);
				} else {
					roundItems[i].DOFade(1f, 1f);
					roundItems[i].transform.DOScale(1f, 0.5f);
				}
			}
		}

		public void SetHistory(int[] history) {
			// Slots fill from the front; entries past historyCards.Length are ignored, spare slots
			// are hidden, and the header shows only for a non-empty history.
			for(var i = 0; i < historyCards.Length; i++) {
				if(i < history.Length) {
					historyCards[i].gameObject.SetActive(true);
					setHistoryCardSprite(historyCards[i], history[i]);
				} else {
					historyCards[i].gameObject.SetActive(false);
				}
			}
			historyTF.gameObject.SetActive(history.Length > 0);
		}

		public void AddToHistory(int card) {
			// Visible slots always form a prefix, because SetHistory and AddToHistory only
			// activate from the front, so count is also the index of the first hidden slot.
			var count = 0;
			for(var i = 0; i < historyCards.Length; i++) {
				if(historyCards[i].gameObject.activeSelf) count++;
			}

			_lastCard = card;
			// Saved before the shift overwrites them; when the strip is full, card 0 takes this
			// sprite and position to fade out the card that drops off.
			var lastSprite = historyCards[historyCards.Length-1].sprite;
			var lastPos = historyCards[historyCards.Length-1].transform.localPosition;
			// When there is room, the first hidden slot is revealed to receive the shifted card.
			if(count < historyCards.Length) {
				historyCards[count].gameObject.SetActive(true);
			}
			// Runs from the back so each slot copies its neighbour before that neighbour is
			// overwritten; each card jumps to the neighbour's position and tweens back to its own
			// x over 0.6 s. E.g. count 2 of 5 visits i = 2, then 1.
			for(var i = Mathf.Min(count, historyCards.Length-1); i > 0; i--) {
				historyCards[i].sprite = historyCards[i-1].sprite;
				var curX = historyCards[i].transform.localPosition.x;
				historyCards[i].transform.localPosition = historyCards[i-1].transform.localPosition;
				historyCards[i].transform.DOLocalMoveX(curX, 0.6f);
			}
			if(count == historyCards.Length) {
				historyCards[0].sprite = lastSprite;
				historyCards[0].transform.localPosition = lastPos;
				var tween = historyCards[0].DOFade(0, 0.3f);
				tween.onComplete = ShowLastCard;
			} else {
				// Card 0 is made transparent. Invoke finds ShowLastCard by its name string, so
				// renaming that method breaks this call.
				historyCards[0].color = new Color(historyCards[0].color.r, historyCards[0].color.g, historyCards[0].color.b, 0);
				Invoke("ShowLastCard", 0.3f);
			}
		}

		protected void ShowLastCard() {
			historyTF.gameObject.SetActive(true);
			// Moves card 0 back to firstCardX before fading in the new card.
			historyCards[0].transform.localPosition = new Vector3(firstCardX,
				historyCards[0].transform.localPosition.y, historyCards[0].transform.localPosition.z);
			setHistoryCardSprite(historyCards[0], _lastCard);
			historyCards[0].DOFade(1, 0.3f);
		}

		/// <summary>
		/// Only codes 1–4 change the sprite; any other value keeps the previous one.
		/// </summary>
		protected void setHistoryCardSprite(Image card, int value) {
			switch(value) {
				case CHOICE_HEARTS:
					card.sprite = heartsSprite;
					break;
				case CHOICE_DIAMONDS:
					card.sprite = diamondsSprite;
					break;
				case CHOICE_SPADES:
					card.sprite = spadesSprite;
					break;
				case CHOICE_CLUBS:
					card.sprite = clubsSprite;
					break;
			}
		}

		/// <summary>
		/// The strip's capacity, which the scene controller uses to cap the stored history.
		/// </summary>
		public int GetHistoryItemsCount() {
			return historyCards.Length;
		}
	}
}
