/*
 * Drives a reel game's control panel: a string state picks which buttons are hidden, shown but
 * disabled, or shown and usable, and text fields show bet, lines, total bet and win. SetState
 * applies a state's button layout. The auto-play flag, the FS flag and the bet button availability
 * all feed into that layout, so each of their setters stores the value and reapplies the current
 * state with force. Text setters format numbers through the Numbers helpers, and DOTween pulses
 * highlight the total bet, the win and the risk button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolleLor {
	public class ReelsGuiController : MonoBehaviour {
		/// <summary>
		/// State names compared by SetState; any other string is stored but changes no button.
		/// </summary>
		public const string STATE_DISABLE = "State.Disable";
		public const string STATE_IDLE = "State.Idle";
		public const string STATE_SPINNING_NO_STOP = "State.SpinningNoStop";
		public const string STATE_SPINNING_CAN_STOP = "State.SpinningCanStop";
		public const string STATE_STOPPING = "State.Stopping";
		public const string STATE_SHOW_WIN = "State.ShowWin";
		public const string STATE_SHOW_WIN_BEFORE_INSTANT_BONUS = "State.ShowWinBeforeInstantBonus";

		public Button stopButton;
		public Button spinButton;
		public Button linesPlusButton;
		public Button linesMinusButton;
		public Button betPlusButton;
		public Button betMinusButton;
		public Button maxBetButton;
		public Button autoActiveButton;
		public Button autoInactiveButton;
		public Button riskButton;
		public Button infoButton;

		public Text betTF;
		public Text linesTF;
		public Text totalBetTF;
		public Text totalBetLabel;
		public Text winTF;
		public Text winLabel;
		public Text lineWinTF;

		public Text spinTF;

		public Image lineWinBG;

		public BalancePanel balancePanel;

		/// <summary>
		/// Because _state starts equal to STATE_IDLE, an unforced SetState(STATE_IDLE) returns
		/// early and applies nothing, so the first idle layout needs force.
		/// </summary>
		private string _state = STATE_IDLE;
		private bool _autoFlag; // автоигра вкл./откл.
		private bool _fsFlag;
		/// <summary>
		/// Read only by UpdateBetButtons, which runs in the idle and show-win states outside FS;
		/// every other state disables both bet buttons regardless.
		/// </summary>
		private bool _betMinusActive;
		private bool _betPlusActive;

		/// <summary>
		/// The looping risk button pulse, kept so it can be stopped.
		/// </summary>
		private Tween _riskTween;
		
		protected void Awake () {
			// The win line widgets start hidden until a win is shown.
			lineWinBG.gameObject.SetActive (false);
			lineWinTF.gameObject.SetActive (false);
		}
		
		protected void OnDestroy () {
			KillRiskAndCompleteTweens ();
		}
		
		//
		// PUBLIC
		
		public string GetState () {
			return _state;
		}

		public void SetState (string state, bool force = false) {
			// Repeating the current state is skipped unless forced; the flag setters force it so a
			// changed flag takes effect in the layout.
			if (_state == state && !force) {
				return;
			}
			_state = state;
			switch (_state) {
				case STATE_DISABLE:
					// Here the auto buttons ignore the auto flag: autoActiveButton is hidden and
					// autoInactiveButton is shown disabled.
					HideButtons (new Button[] {riskButton, spinButton, autoActiveButton});
					DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton, stopButton, autoInactiveButton, infoButton});
					balancePanel.DisableButton ();
					break;
				case STATE_IDLE:
					// Of the two auto buttons, autoActiveButton is shown while auto-play is on and
					// autoInactiveButton while it is off, and the other is hidden; the states
					// below use the same pairing.
					HideButtons (new Button[] {stopButton, riskButton, _autoFlag ? autoInactiveButton : autoActiveButton});
					ActivateButtons (new Button[] {spinButton, maxBetButton, linesMinusButton, linesPlusButton, _autoFlag ? autoActiveButton : autoInactiveButton, infoButton});
					// Lines and max bet, enabled just above, are disabled again during FS. Outside
					// FS, bet minus and plus follow SetBetButtonsAvailability.
					if (_fsFlag) {
						DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton});
					} else {
						UpdateBetButtons ();
					}
					balancePanel.EnableButton ();
					break;
				case STATE_SPINNING_CAN_STOP:
					HideButtons (new Button[] {riskButton, spinButton, _autoFlag ? autoInactiveButton : autoActiveButton});
					DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton, infoButton});
					ActivateButtons (new Button[] {stopButton, _autoFlag ? autoActiveButton : autoInactiveButton});
					balancePanel.DisableButton ();
					break;
				case STATE_SPINNING_NO_STOP:
				case STATE_STOPPING:
					HideButtons (new Button[] {riskButton, spinButton, _autoFlag ? autoInactiveButton : autoActiveButton});
					DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton, stopButton, infoButton});
					ActivateButtons (new Button[] {_autoFlag ? autoActiveButton : autoInactiveButton});
					balancePanel.DisableButton ();
					break;
				case STATE_SHOW_WIN:
					// Hiding comes first, so a button in both lists ends up shown. Here spin is
					// hidden and then re-enabled, and both auto buttons are hidden before the one
					// matching the flag is shown.
					HideButtons (new Button[] {spinButton, stopButton, autoInactiveButton, autoActiveButton});
					ActivateButtons (new Button[] {riskButton, linesMinusButton, spinButton, linesPlusButton, maxBetButton, infoButton, _autoFlag ? autoActiveButton : autoInactiveButton});
					// In FS, the risk button just enabled is hidden again, and the bet controls
					// and the balance button are disabled.
					if (_fsFlag) {
						HideButton (riskButton);
						DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton});
						balancePanel.DisableButton ();
					} else {
						UpdateBetButtons ();
						balancePanel.EnableButton ();
					}
					break;
				case STATE_SHOW_WIN_BEFORE_INSTANT_BONUS:
					// Same order as show-win: only spin and the matching auto button remain
					// usable, while risk is hidden.
					HideButtons (new Button[] {spinButton, stopButton, autoInactiveButton, autoActiveButton, riskButton});
					ActivateButtons (new Button[] {spinButton, _autoFlag ? autoActiveButton : autoInactiveButton});
					DeactivateButtons (new Button[] {linesMinusButton, linesPlusButton, betMinusButton, betPlusButton, maxBetButton, infoButton});
					balancePanel.DisableButton ();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Plays the on or off sound on every call, even when the flag does not change.
		/// </summary>
		public void SetAutoFlag (bool isAuto){
			_autoFlag = isAuto;
			if (isAuto){
				AudioManager.Instance.PlayAutoOn ();
			} else {
				AudioManager.Instance.PlayAutoOff ();
			}
			SetState (_state, true);
		}

		public void SetFSFlag (bool isFS){
			_fsFlag = isFS;
			SetState (_state, true);
		}

		// выставляем баланс
		public void SetBalance (long value) {
			balancePanel.SetBalance(value);
		}

		// выставляем ставку линии
		public void SetBet (long value) {
			betTF.text = Numbers.ConvertSummToPostfix(value);
		}
		
		// выставляем заголовок виджета выиграша
		public void SetWinLabel (string val){
			winLabel.text = val;
		}

		/// <summary>
		/// less drives bet minus and more drives bet plus.
		/// </summary>
		public void SetBetButtonsAvailability (bool less, bool more){
			_betMinusActive = less;
			_betPlusActive = more;
			SetState (_state, true);
		}

		// выставляем количество линий
		public void SetLines (int value){
			linesTF.text = value.ToString ();
		}

		// выставляем общую ставку
		public void SetTotalBet (long value){
			totalBetTF.text = Numbers.SplitNumberBy3Digits(value);
		}

		// анимируем общую ставку
		public void AnimateTotalBet () {
			// A pulse still running is completed first, so the new one starts from the plain text.
			DOTween.Kill (totalBetTF, true);
			DOTween.Kill (totalBetTF.transform, true);
			// Two yoyo loops of 0.15 s go to yellow and 1.25 scale and back, making one 0.3 s
			// pulse.
			totalBetTF.DOColor (Color.yellow, 0.15f).SetLoops (2, LoopType.Yoyo);
			totalBetTF.transform.DOScale (1.25f, 0.15f).SetLoops (2, LoopType.Yoyo);
		}
		
		public void SetTotalBetLabel (string val) {
			totalBetLabel.text = val;
		}

		// выставляем величину выигрыша
		public void SetWin (long value, int mult){
			// A zero win shows empty text. Otherwise the amount is divided by mult and the
			// multiplier is appended, so 300 with mult 3 shows 100 followed by x 3. mult must be
			// nonzero when value is not, and the integer division drops any remainder.
			winTF.text = value == 0 ? String.Empty : Numbers.SplitNumberBy3Digits (value / mult);
			if (mult > 1){
				winTF.text += " x " + mult;
			}
		}

		// анимируем изменение выигрыша
		public void AnimateWin () {
			// A pulse still running is completed first, so the new one starts from the plain text.
			DOTween.Kill (winTF, true);
			DOTween.Kill (winTF.transform, true);
			// Four yoyo loops of 0.1 s make two pulses lasting 0.4 s.
			winTF.DOColor (Color.yellow, 0.1f).SetLoops (4, LoopType.Yoyo);
			winTF.transform.DOScale (1.25f, 0.1f).SetLoops (4, LoopType.Yoyo);
		}
		
		// выставляем текст кнопки спина
		public void SetSpinTF (string value){
			spinTF.text = value;
		}

		public void AnimateCollectAndRisk () {
			// Loops forever, so it must be stopped by KillRiskAndCompleteTweens, which also
			// restores the button scale; an earlier loop is stopped first.
			KillRiskAndCompleteTweens ();
			// -1 loops repeat forever, scaling between the current scale and 1.05 every 0.3 s.
			_riskTween = riskButton.transform.DOScale (1.05f, 0.3f).SetEase (Ease.InOutQuad).SetLoops (-1, LoopType.Yoyo);
		}

		public void KillRiskAndCompleteTweens () {
			if (_riskTween != null) {
				_riskTween.Kill ();
				_riskTween = null;
			}
			// Resetting the scale undoes wherever the pulse stopped. The null check skips a button
			// that is unset or, through Unity's overloaded comparison, already destroyed when
			// called from OnDestroy.
			if (riskButton != null) {
				riskButton.transform.localScale = Vector3.one;
			}
		}
		
		//
		// PROTECTED
		
		protected void ActivateButtons (Button[] btns){
			foreach (Button btn in btns){
				ActivateButton (btn);
			}
		}

		protected void ActivateButton (Button btn){
			btn.gameObject.SetActive (true);
			btn.interactable = true;
		}
		
		protected void DeactivateButtons (Button[] btns){
			foreach (Button btn in btns){
				DeactivateButton (btn);
			}
		}
		
		/// <summary>
		/// Unlike HideButton, this leaves the button visible but ignoring clicks.
		/// </summary>
		protected void DeactivateButton (Button btn){
			btn.gameObject.SetActive (true);
			btn.interactable = false;
		}
		
		protected void HideButtons (Button[] btns){
			foreach (Button btn in btns){
				HideButton (btn);
			}
		}
		
		/// <summary>
		/// Leaves interactable untouched; ActivateButton and DeactivateButton set it again when the
		/// button is shown.
		/// </summary>
		protected void HideButton (Button btn){
			btn.gameObject.SetActive (false);
		}

		/// <summary>
		/// Enables or disables each bet button according to its stored availability.
		/// </summary>
		protected void UpdateBetButtons () {
			if (_betMinusActive) {
				ActivateButton (betMinusButton);
			} else {
				DeactivateButton (betMinusButton);
			}
			if (_betPlusActive) {
				ActivateButton (betPlusButton);
			} else {
				DeactivateButton (betPlusButton);
			}
		}
	}
}
