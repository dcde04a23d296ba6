/*
 * Runs the gamble scene. Awake reads app, automat and player data, shows the balance, loads the
 * stored history and prepares the first round. OnChoose disables input and asks the server for an
 * X4 or X2 risk. OnRiskResult then picks a shown suit that agrees with the outcome, flips the card
 * and saves history. OnCardTurnOvered reports the result and either schedules the return to the
 * reels scene or the next PrepareRound. Each step subscribes to the RiskComplete or
 * TurnOverComplete event, and its handler removes itself.
 */
using UnityEngine;

namespace SolleLor {
	public class RiskSceneController : MonoBehaviour {
		public RiskCard card;
		public ParticleSystem winParticles;

		public RiskGuiController guiController;
		public LevelManager levelManager;
		public PaytableController paytableController;
		public Canvas fgCanvas;
		public Canvas paytableCanvas;

		AutomatVO _automatData;
		PlayerVO _playerData;
		ApplicationManager _appManager;

		int _curRound;
		int _curChoice;
		RiskVO _result;
		int[] _riskHistory;
		/// <summary>
		/// Stays -1 until the first result; PrepareRound uses it to choose between drawing the
		/// saved history and animating in the newest card.
		/// </summary>
		int _historyChoice = -1;

		private void Awake() {
			_appManager = ApplicationManager.Instance;
			_automatData = _appManager.AutomatData;
			_playerData = _appManager.PlayerData;

			fgCanvas.worldCamera = paytableCanvas.worldCamera = CameraManager.Instance.MainCamera;
			paytableController.SetPaytable(_automatData.paytable);

			// Subtracts the last spin's win, e.g. balance 1000 with a win of 200 shows 800.
			guiController.SetBalance(_playerData.balance-_playerData.lastSpin.totalWin);
			_riskHistory = PreferencesManager.Instance.GetRiskHistory();

			PrepareRound();
		}

		private void Update() {
			// Escape closes a dialog first, then the paytable, and takes the win only while the
			// buttons are enabled.
			if(Input.GetKeyDown(KeyCode.Escape)) {
				if(DialogManager.Instance.HasDialogs()) {
					DialogManager.Instance.EscapeFromDialog();
				} else if(paytableCanvas.isActiveAndEnabled) {
					paytableController.gameObject.SetActive(false);
				} else if(guiController.IsEnabled) {
					OnTakeWin();
				}
			}
		}

		private void OnDestroy() {
			ServerManager.Instance.RiskComplete -= OnRiskResult;
			card.TurnOverComplete -= OnCardTurnOvered;
			card.TurnOverComplete -= OnCardReset;
		}

		protected void PrepareRound() {
			guiController.SetInfo("risk_welcome");
			guiController.SetInfoVisibility(true);
			guiController.SetNowWinVisibility(true);
			guiController.HideChoice();
			guiController.SetRound(_curRound);

			if(_historyChoice == -1) {
				guiController.SetHistory(_riskHistory);
			} else {
				AddToHistoryVisual();
			}

			// After a won round the card resets through ChangeForRound and the buttons return in
			// OnCardReset; otherwise the spin's win is shown and the buttons enable at once.
			if(_result.totalWin > 0) {
				guiController.SetWins(_result.totalWin);
				card.ChangeForRound();
				card.TurnOverComplete += OnCardReset;
			} else {
				guiController.SetWins(_playerData.lastSpin.totalWin);
				guiController.Enable();
			}
		}

		protected void AddCardToHistory(int card) {
			// The newest card goes to index 0. The array grows by one until it reaches the GUI's
			// slot count, then shifts in place and drops the oldest. E.g. [3,1] with capacity 5,
			// after card 2, becomes [2,3,1].
			if(_riskHistory.Length < guiController.GetHistoryItemsCount()) {
				var tmpArr = new int[_riskHistory.Length+1];
				tmpArr[0] = _historyChoice;
				for(var i = 1; i < tmpArr.Length; i++) {
					tmpArr[i] = _riskHistory[i-1];
				}
				_riskHistory = tmpArr;
			} else {
				for(var i = _riskHistory.Length-1; i > 0 ; i--) {
					_riskHistory[i] = _riskHistory[i-1];
				}
				_riskHistory[0] = _historyChoice;
			}
			PreferencesManager.Instance.SetRiskHistory(_riskHistory);
		}

		protected void AddToHistoryVisual() {
			guiController.AddToHistory(_historyChoice);
		}

		protected void ShowTotalResult() {
			guiController.SetTotalWin(_result.totalWin);
			guiController.SetNowWinVisibility(true);
			guiController.HideChoice();
		}

		public void OnTakeWin(bool byButton = false) {
			guiController.Disable();
			// Disable runs first, so the buttons and the Escape path, which checks IsEnabled, stop
			// firing while the scene loads.
			levelManager.LoadScene("01.Reels");
			if(byButton) AudioManager.Instance.PlayButtonTap();
		}

		public void OnChoose(int kind) {
			_curChoice = kind;
			guiController.Disable();
			guiController.SetInfoVisibility(false);
			guiController.SetNowWinVisibility(false);
			guiController.ShowChoice(kind);
			var riskKind = string.Empty;
			// Codes 1–4 request X4 and 5–6 request X2; any other code sends an empty kind.
			if(kind < RiskGuiController.CHOICE_RED) {
				riskKind = ServerManager.RISK_X4;
			} else if(kind <= RiskGuiController.CHOICE_BLACK) {
				riskKind = ServerManager.RISK_X2;
			}
			// One-shot subscription: OnRiskResult removes it.
			ServerManager.Instance.RiskComplete += OnRiskResult;
			ServerManager.Instance.Risk(riskKind);

			AudioManager.Instance.PlayButtonTap();
		}

		public void OnInfo() {
			paytableController.gameObject.SetActive(true);
			AudioManager.Instance.PlayButtonTap();
		}

		protected void OnRiskResult(RiskVO data) {
			AudioManager.Instance.PlayRiskCardOpen();

			ServerManager.Instance.RiskComplete -= OnRiskResult;
			_playerData.balance = data.balance;
			_result = data;

			_automatData.lastWin = _result.totalWin;

			card.TurnOverComplete += OnCardTurnOvered;
			// On a win the shown suit lies inside the choice, as a random suit of the chosen
			// colour; on a loss it lies outside it. Integer Random.Range excludes its upper bound,
			// hence +1. E.g. a lost bet on hearts (1) redraws from 1–4 until the result is not 1.
			if(data.totalWin > 0) {
				if(_curChoice == RiskGuiController.CHOICE_RED) {
					_historyChoice = Random.Range(RiskGuiController.CHOICE_HEARTS, RiskGuiController.CHOICE_DIAMONDS+1);
				} else if(_curChoice == RiskGuiController.CHOICE_BLACK) {
					_historyChoice = Random.Range(RiskGuiController.CHOICE_SPADES, RiskGuiController.CHOICE_CLUBS+1);
				} else {
					_historyChoice = _curChoice;
				}
			} else {
				if(_curChoice == RiskGuiController.CHOICE_RED) {
					_historyChoice = Random.Range(RiskGuiController.CHOICE_SPADES, RiskGuiController.CHOICE_CLUBS+1);
				} else if(_curChoice == RiskGuiController.CHOICE_BLACK) {
					_historyChoice = Random.Range(RiskGuiController.CHOICE_HEARTS, RiskGuiController.CHOICE_DIAMONDS+1);
				} else {
					_historyChoice = Random.Range(RiskGuiController.CHOICE_HEARTS, RiskGuiController.CHOICE_CLUBS+1);
					while(_historyChoice == _curChoice) {
						_historyChoice = Random.Range(RiskGuiController.CHOICE_HEARTS, RiskGuiController.CHOICE_CLUBS+1);
					}
				}
			}
			// OnCardTurnOvered, subscribed above, runs when this flip ends.
			card.TurnOver(_historyChoice);
			AddCardToHistory(_historyChoice);
		}

		protected void OnCardTurnOvered() {
			card.TurnOverComplete -= OnCardTurnOvered;

			if(_result.totalWin > 0) {
				// A round counter of 4 or more gets the "win all" message.
				if(_curRound >= 4) {
					guiController.SetInfo("risk_win_all");
				} else {
					guiController.SetInfo("risk_win");
				}
				winParticles.Play();
				AudioManager.Instance.PlayRiskWin();
			} else {
				guiController.SetInfo("risk_lose");
				AudioManager.Instance.PlayRiskLose();
			}
			guiController.SetInfoVisibility(true);

			// For a finished series, history and total appear after 1 s and the reels scene loads
			// after 3 s on a win or 2.5 s on a loss. Otherwise the server's round number is taken
			// and the next round starts after 2 s. These Invokes name methods by string.
			if(_result.complete) {
				Invoke("AutoTakeWin", (_result.totalWin > 0 ? 3f : 2.5f));
				Invoke("AddToHistoryVisual", 1f);
				Invoke("ShowTotalResult", 1f);
			} else {
				_curRound = _result.round;
				Invoke("PrepareRound", 2f);
			}
		}

		/// <summary>
		/// Parameterless wrapper so Invoke can reach OnTakeWin.
		/// </summary>
		protected void AutoTakeWin() {
			OnTakeWin();
		}

		/// <summary>
		/// The buttons stay disabled until the card has flipped back for the new round.
		/// </summary>
		protected void OnCardReset() {
			card.TurnOverComplete -= OnCardReset;
			guiController.Enable();
		}
	}
}
