/*
 * Runs the slot-machine scene. Awake sets up the Machine, lines, GUI and paytable from the
 * application's automat and player data, and subscribes to server spin results and machine events.
 * A spin goes from OnSpin to Machine.StartSpin and ServerManager.Spin. OnSpinResult then stores
 * the returned SpinVO as the player's last spin and gives its elements to the machine. When the
 * reels stop, OnSpinComplete shows line wins, the instant-bonus choice, scatters, a free-spins
 * popup, or schedules AutoSpin. Update polls keys and swipes, and starts the next automatic spin
 * once the highlight controller reports its show finished.
 */
using System;
using UnityEngine;

namespace SolleLor
{
	public class ReelsSceneController : MonoBehaviour
	{
		public GameObject machineObject;
		public LinesController linesController;
		public ReelsGuiController guiController;
		public HighlightController highlightController;
		public LevelManager levelManager;
		public PaytableController paytableController;
		public Swipe swipeDetector;

		public Canvas bgCanvas;
		public Canvas fgCanvas;
		public Canvas paytableCanvas;

		public BigWinMessage bigWinPopup;

		private Machine _machine;
		private AutomatVO _automatData;
		private PlayerVO _playerData;
		private ApplicationManager _appManager;

		/// <summary>
		/// Non-null while a free-spins popup is open. Space, Escape and swipe-down then press its
		/// action button instead of spinning, and OnFSStart and OnFSEnd clear it.
		/// </summary>
		private FreeSpinsPopup _fsPopup;

		/// <summary>
		/// Seconds before the next automatic spin after a spin with no win, passed to Invoke in
		/// OnSpinComplete.
		/// </summary>
		private const float AUTOPLAY_INTERSPIN_DELAY = 0.5f;

		/// <summary>
		/// Where a spin or stop request came from. Only SPIN_BY_BUTTON plays the tap sound. Button
		/// and code requests switch autoplay off, while SPIN_FORCED, used by autoplay and free
		/// spins, leaves it running.
		/// </summary>
		private const int SPIN_BY_BUTTON = 0;
		private const int SPIN_BY_CODE = 1;
		private const int SPIN_FORCED = 2;

		private void Awake()
		{
			// Both subscriptions here and the machine subscriptions below are removed in
			// OnDestroy.
			ServerManager.Instance.SpinComplete += OnSpinResult;
			_appManager = ApplicationManager.Instance;
			_appManager.PlayerDataUpdated += OnPlayerDataUpdated;

			_automatData = _appManager.AutomatData;
			_playerData = _appManager.PlayerData;

			bgCanvas.worldCamera = CameraManager.Instance.MainCamera;
			fgCanvas.worldCamera = CameraManager.Instance.MainCamera;
			paytableCanvas.worldCamera = CameraManager.Instance.MainCamera;

			_machine = machineObject.GetComponent<Machine>();
			_machine.SpinTime = _automatData.spinTime;
			_machine.SpinAutoTime = _automatData.spinAutoTime;
			_machine.IsAuto = false;
			_machine.SetPossibleSymbols(_automatData.reels);
			// Restores the reel symbols saved by OnSpinResult, so the machine reopens showing the
			// last result.
			_machine.SetSymbols(PreferencesManager.Instance.GetReelsSymbols());

			// Shrinks the machine proportionally on screens narrower than the reference ratio and
			// caps wider ones at 1. For example, an aspect at 80% of REF_RATIO gives a scale of
			// 0.8.
			float scale = CameraManager.Instance.MainCamera.aspect / Machine.REF_RATIO;
			if (scale > 1f)
			{
				scale = 1f;
			}
			machineObject.transform.localScale = new Vector3(scale, scale, 1f);

			// Saves whatever symbols the machine actually applied, so the stored state matches the
			// reels.
			PreferencesManager.Instance.SetReelsSymbols(_machine.GetSymbols());

			_machine.OnSpinComplete += OnSpinComplete;
			_machine.InstantBonusSelected += OnInstantBonusSelected;
			_machine.InstantBonusBanged += OnInstantBonusBanged;

			linesController.LineWinBG = guiController.lineWinBG;
			linesController.LineWinTF = guiController.lineWinTF;
			// Parents the lines under the machine at its origin, so they share its scale and match
			// the symbol positions passed next.
			linesController.gameObject.transform.SetParent(machineObject.transform);
			linesController.gameObject.transform.localPosition = Vector3.zero;
			linesController.SetSymbolsPositions(_machine.GetSymbolsPositions());
			linesController.SetLinesRoutes(_automatData.linesRoutes);

			guiController.SetBalance(_playerData.balance);
			guiController.SetBet(_automatData.CurBet);
			guiController.SetLines(_automatData.curLines);
			guiController.SetTotalBet(_automatData.CurBet * _automatData.curLines);
			guiController.SetBetButtonsAvailability(_automatData.HasLessBet(), _automatData.HasMoreBet());

			guiController.SetState(ReelsGuiController.STATE_IDLE, false);
			guiController.SetWinLabel(LocalizationManager.Instance.GetText("last_win"));
			guiController.SetWin(_automatData.lastWin, 1);

			guiController.SetFSFlag(_playerData.initialFS > 0);

			paytableController.SetPaytable(_automatData.paytable);

			// Resumes interrupted free spins by restoring the saved lines and the bet index whose
			// value equals the saved bet. If no bet matches, curBetIndex keeps its value.
			if (_playerData.initialFS > 0)
			{
				_automatData.curLines = _playerData.restoreLinesFS;
				for (int i = 0; i < _automatData.bets.Length; ++i)
				{
					if (_automatData.bets[i] == _playerData.restoreBetFS)
					{
						_automatData.curBetIndex = i;
						break;
					}
				}

				// During free spins the total-bet field shows the number of free spins instead of
				// an amount.
				guiController.SetTotalBet(_playerData.initialFS);
				guiController.SetBet(_playerData.restoreBetFS);
				guiController.SetLines(_playerData.restoreLinesFS);

				_fsPopup = DialogManager.Instance.ShowFSPopup(DialogManager.FreeSpinsType.FREE_SPINS_REST, _playerData.initialFS, OnFSStart);
			}
		}

		private void Update()
		{
			// Only one of Space or Escape is handled per frame. Escape stops autoplay, then closes
			// the topmost layer in this order: dialog, free-spins popup, paytable. Otherwise it
			// asks whether to exit.
			if (Input.GetKeyDown(KeyCode.Space))
			{
				OnSpacePressed();
			}
			else if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (_automatData.Autoplay)
				{
					OnAutoChanged(false);
				}

				if (DialogManager.Instance.HasDialogs())
				{
					DialogManager.Instance.EscapeFromDialog();
				}
				else if (_fsPopup != null)
				{
					_fsPopup.OnActionButton();
				}
				else if (paytableCanvas.isActiveAndEnabled)
				{
					paytableController.gameObject.SetActive(false);
				}
				else
				{
					DialogManager.Instance.ShowDialog(DialogManager.DialogType.EXIT_CONFIRMATION, OnExit);
				}
			}

			// Evaluated every frame. Once all line wins or the scatters have been shown, the next
			// spin is forced. OnSpin itself ignores the call while the reels spin or stop.
			if (_automatData.Autoplay || IsFreeSpinsRunning() || HasInstantBonus())
			{
				if (highlightController.IsShowingWins && highlightController.IsAllWinsShown ||
				    highlightController.IsShowingScatters && highlightController.ScattersShowed)
				{
					AutoSpin();
				}
			}
			// After the instant-bonus win has been shown, play continues automatically only in
			// autoplay or running free spins. A manual game waits for the player.
			if (highlightController.IsShowingInstantBonus && highlightController.InstantBonusShowed)
			{
				if (_automatData.Autoplay || IsFreeSpinsRunning())
				{
					AutoSpin();
				}
			}

			// Swipe down acts like Space for spinning, but not while the paytable or a dialog is
			// open. With a free-spins popup open it confirms the popup instead.
			if (swipeDetector.SwipeDown && !paytableController.isActiveAndEnabled && !DialogManager.Instance.HasDialogs())
			{
				if (_fsPopup == null)
				{
					OnSpin(SPIN_BY_CODE);
				}
				else
				{
					_fsPopup.OnActionButton();
				}
			}
		}

		private void OnDestroy()
		{
			_appManager.PlayerDataUpdated -= OnPlayerDataUpdated;
			ServerManager.Instance.SpinComplete -= OnSpinResult;

			_machine.OnSpinComplete -= OnSpinComplete;
			_machine.InstantBonusSelected -= OnInstantBonusSelected;
			_machine.InstantBonusBanged -= OnInstantBonusBanged;
		}

		/// <summary>
		/// Before a new spin, finishes presenting the previous result in order. Shown line wins are
		/// collected, or the instant bonus is revealed first. A shown instant bonus is collected.
		/// Shown scatters open the free-spins popup. Each of these steps can end the call without
		/// spinning.
		/// </summary>
		public void OnSpin(int byButton = SPIN_BY_BUTTON)
		{
			// Requests are dropped while the reels move or the GUI is disabled, for example while
			// the instant-bonus symbol is being chosen.
			if (_machine.IsSpinning || _machine.IsStopping || guiController.GetState() == ReelsGuiController.STATE_DISABLE)
			{
				return;
			}

			if (byButton == SPIN_BY_BUTTON)
			{
				AudioManager.Instance.PlayButtonTap();
			}

			if (highlightController.IsShowingWins)
			{
				if (HasInstantBonus())
				{
					highlightController.Complete();
					ShowInstantBonus();
					return;
				}

				OnCollect();

				// If the collected spin added or finished free spins, scatters or the end popup
				// are shown instead of spinning. The next call continues from there.
				if (CheckFreeSpinsAddedOrEnded())
				{
					return;
				}
			}
			if (highlightController.IsShowingInstantBonus && highlightController.InstantBonusShowed)
			{
				OnCollect();
				guiController.SetSpinTF(LocalizationManager.Instance.GetText("spin").ToUpper());

				if (CheckFreeSpinsAddedOrEnded())
				{
					return;
				}
			}

			if (highlightController.IsShowingScatters)
			{
				highlightController.CompleteScatters();
				guiController.SetSpinTF(LocalizationManager.Instance.GetText("spin").ToUpper());

				// START when this spin's added spins equal the total, otherwise ADD. For example,
				// addFS 10 with totalFS 10 gives START, and addFS 5 with totalFS 15 gives ADD.
				// Confirming the popup calls OnFSStart, which forces the next spin.
				_fsPopup = DialogManager.Instance.ShowFSPopup(_playerData.lastSpin.addFS == _playerData.lastSpin.totalFS ? DialogManager.FreeSpinsType.FREE_SPINS_START : DialogManager.FreeSpinsType.FREE_SPINS_ADD, _playerData.lastSpin.addFS, OnFSStart);
				return;
			}

			// Insufficient balance blocks only paid spins. For example, with balance 50 and 10
			// lines × bet 10 = 100, a spin with totalFS 10 and playedFS 3 still goes ahead. With
			// no free spins left, the money dialog appears.
			if (_playerData.balance < _automatData.CurBet * _automatData.curLines)
			{
				if (_playerData.lastSpin.totalFS <= 0 || _playerData.lastSpin.playedFS >= _playerData.lastSpin.totalFS)
				{
					DialogManager.Instance.ShowDialog(DialogManager.DialogType.NOT_ENOUGHT_MONEY, BalancePanel.OnStore);
					guiController.SetState(ReelsGuiController.STATE_IDLE, false);
					return;
				}
			}

			guiController.SetState(ReelsGuiController.STATE_SPINNING_NO_STOP, false);

			AudioManager.Instance.StopGameplaySFXes();

			// The reels start before the server answers. OnSpinResult supplies the symbols later,
			// and OnStop refuses until the machine has that result.
			_machine.StartSpin();
			AudioManager.Instance.PlayReelSpin();
			ServerManager.Instance.Spin(_automatData.curLines, _automatData.CurBet);

			if (_automatData.Autoplay)
			{
				if (byButton == SPIN_BY_BUTTON || byButton == SPIN_BY_CODE)
				{
					OnAutoChanged(false);
				}
			}
		}

		/// <summary>
		/// Returns true when the last spin needs a free-spins step before any new spin. It
		/// highlights scatters when spins were added, and the next OnSpin then opens the popup.
		/// When all spins have been played, it shows the end popup with the free-spins total win.
		/// </summary>
		private bool CheckFreeSpinsAddedOrEnded()
		{
			if (_playerData.lastSpin.addFS > 0)
			{
				highlightController.HighlightScatters(_playerData.lastSpin.elements, _automatData.scatter);
				return true;
			}

			if (_playerData.lastSpin.totalFS > 0 && _playerData.lastSpin.playedFS >= _playerData.lastSpin.totalFS)
			{
				AudioManager.Instance.PlayFreeSpinsEnd();
				_fsPopup = DialogManager.Instance.ShowFSPopup(DialogManager.FreeSpinsType.FREE_SPINS_END, _playerData.lastSpin.winFS, OnFSEnd);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stops the reels early. This works only once the server result has arrived and the reels
		/// are not already stopping.
		/// </summary>
		public void OnStop(int byButton = SPIN_BY_BUTTON)
		{
			if (!_machine.IsSpinning || _machine.IsStopping || !_machine.HasResult)
			{
				return;
			}

			if (byButton == SPIN_BY_BUTTON)
			{
				AudioManager.Instance.PlayButtonTap();
			}

			guiController.SetState(ReelsGuiController.STATE_STOPPING, false);

			_machine.StopSpin();

			if (_automatData.Autoplay)
			{
				if (byButton == SPIN_BY_BUTTON || byButton == SPIN_BY_CODE)
				{
					OnAutoChanged(false);
				}
			}
		}

		/// <summary>
		/// Ends any win or instant-bonus presentation and returns the GUI to idle. It shows the
		/// last win and the balance OnSpinResult already stored, using the free-spins multiplier
		/// while free spins run.
		/// </summary>
		public void OnCollect()
		{
			highlightController.Complete();
			highlightController.CompleteInstantBonus();
			guiController.SetState(ReelsGuiController.STATE_IDLE, false);
			guiController.SetWinLabel(LocalizationManager.Instance.GetText("last_win"));
			_automatData.lastWin = _playerData.lastSpin.totalWin;
			guiController.SetWin(_playerData.lastSpin.totalWin, IsFreeSpinsRunning() ? _automatData.fsMultiplier : 1);
			guiController.SetBalance(_playerData.balance);
			guiController.KillRiskAndCompleteTweens();
		}

		/// <summary>
		/// Stops autoplay, sounds and running risk tweens before loading the risk scene.
		/// </summary>
		public void OnRisk()
		{
			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}

			AudioManager.Instance.StopGameplaySFXes();
            AudioManager.Instance.PlayRiskButton();

			guiController.KillRiskAndCompleteTweens();
			levelManager.LoadScene("02.Risk");
		}

		/// <summary>
		/// Space is ignored while the reels stop. It confirms an open free-spins popup and is
		/// ignored under other dialogs. Otherwise it stops spinning reels or starts a spin, and
		/// autoplay ends either way.
		/// </summary>
		public void OnSpacePressed()
		{
			if (_machine.IsStopping)
			{
				return;
			}

			if (_fsPopup != null)
			{
				_fsPopup.OnActionButton();
				return;
			}

			if (DialogManager.Instance.HasDialogs())
			{
				return;
			}

			if (_machine.IsSpinning)
			{
				OnStop(SPIN_BY_CODE);
			}
			else
			{
				OnSpin(SPIN_BY_CODE);
			}

			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}
		}

		public void OnBetChange(int dir)
		{
            AudioManager.Instance.PlayButtonTap();

			// Only the sign of dir is used, so for example curBetIndex 2 with dir -5 gives index
			// 1. An index outside the bet list leaves the bet unchanged.
			int index = _automatData.curBetIndex + dir / Mathf.Abs(dir);
			if (_automatData.IsPossibleBetIndex(index))
			{
				_automatData.curBetIndex = index;
				guiController.SetBet(_automatData.CurBet);
				guiController.SetTotalBet(_automatData.CurBet * _automatData.curLines);
				guiController.SetBetButtonsAvailability(_automatData.HasLessBet(), _automatData.HasMoreBet());
				PreferencesManager.Instance.SetLastBetIndex(index);
			}

			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}

			// Changing the stake while wins are shown collects those wins first.
			if (highlightController.IsShowingWins)
			{
				OnCollect();
			}
		}

		public void OnLinesChange(int dir)
		{
            AudioManager.Instance.PlayButtonTap();

			// SetLines returns the line count actually applied. That value, not the requested one,
			// goes to the GUI and preferences.
			int toLines = _automatData.SetLines(_automatData.curLines + dir);
			guiController.SetLines(toLines);
			guiController.SetTotalBet(_automatData.CurBet * _automatData.curLines);
			PreferencesManager.Instance.SetLastLines(toLines);

			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}

			if (highlightController.IsShowingWins)
			{
				OnCollect();
			}
		}

		/// <summary>
		/// Finds the largest bet × lines the balance covers, trying lines from most to fewest and
		/// bets from highest to lowest. On a tie the first found, with more lines, wins because the
		/// comparison is strict. Example: balance 95, bets {1,5,10}, 10 lines gives 5×10=50, then
		/// 10×9=90, so bet 10 on 9 lines.
		/// </summary>
		public void OnMaxBet()
		{
			int maxLines = -1;
			int maxLinesBetIndex = -1;

			float maxTotalBet = 0f;
			for (int i = _automatData.TotalLines; i > 0; --i)
			{
				for (int j = _automatData.bets.Length - 1; j > -1; --j)
				{
					float curTotalBet = _automatData.bets[j] * i;
					if (maxTotalBet < curTotalBet && curTotalBet <= _playerData.balance)
					{
						maxTotalBet = curTotalBet;

						maxLines = i;
						maxLinesBetIndex = j;
					}
				}
			}

			// If no combination fits the balance, falls back to one line at the first bet.
			if (maxLines == -1 || maxLinesBetIndex == -1)
			{
				maxLines = 1;
				maxLinesBetIndex = 0;
			}

			AudioManager.Instance.PlayMaxBetButton();

            _automatData.curBetIndex = maxLinesBetIndex;
			_automatData.SetLines(maxLines);

			guiController.SetBet(_automatData.CurBet);
			guiController.SetLines(maxLines);
			guiController.SetTotalBet(_automatData.CurBet * _automatData.curLines);
			guiController.SetBetButtonsAvailability(_automatData.HasLessBet(), _automatData.HasMoreBet());

			PreferencesManager.Instance.SetLastBetIndex(maxLinesBetIndex);
			PreferencesManager.Instance.SetLastLines(maxLines);

			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}

			if (highlightController.IsShowingWins)
			{
				OnCollect();
			}
		}

		/// <summary>
		/// Keeps the screen awake while autoplay is on. Turning it on with idle reels forces a
		/// spin. Turning it off while free spins remain leaves a pending AutoSpin and the quick
		/// highlight in place, so free spins keep running.
		/// </summary>
		public void OnAutoChanged(bool active)
		{
			Screen.sleepTimeout = active ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

			_automatData.Autoplay = active;
			guiController.SetAutoFlag(active);
			_machine.IsAuto = active;

			if (!_machine.IsSpinning && active)
			{
				OnSpin(SPIN_FORCED);
			}
			else if (!active)
            {
				if (_playerData.lastSpin.totalFS <= 0 || _playerData.lastSpin.playedFS >= _playerData.lastSpin.totalFS)
				{
					highlightController.SetQuickShow(false);
					CancelInvoke("AutoSpin");
				}
			}
		}

		public void OnInfo()
		{
			AudioManager.Instance.PlayButtonTap();

			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}

			paytableController.gameObject.SetActive(true);
		}

		public void OnStore()
		{
			if (_automatData.Autoplay)
			{
				OnAutoChanged(false);
			}
		}

		/// <summary>
		/// Called when the free-spins popup is confirmed. The total-bet field shows remaining
		/// spins, for example totalFS 10 and playedFS 0 shows 10, and the first free spin is
		/// forced.
		/// </summary>
		private void OnFSStart()
		{
			_fsPopup = null;

			if (_playerData.lastSpin.totalFS > 0)
			{
				guiController.SetTotalBet(_playerData.lastSpin.totalFS - _playerData.lastSpin.playedFS);
			}

			guiController.SetTotalBetLabel(LocalizationManager.Instance.GetText("free_spins_label"));

			OnSpin(SPIN_FORCED);
		}

		/// <summary>
		/// Puts the money stake and label back in the total-bet field. Play continues automatically
		/// only in autoplay.
		/// </summary>
		private void OnFSEnd()
		{
			_fsPopup = null;

			guiController.SetFSFlag(false);
			guiController.SetTotalBet(_automatData.CurBet * _automatData.curLines);
			guiController.SetTotalBetLabel(LocalizationManager.Instance.GetText("total_bet"));

			if (_automatData.Autoplay)
			{
				OnSpin(SPIN_FORCED);
			}
		}

		/// <summary>
		/// Handles the server's answer. A not-enough-money error resets the reels to the saved
		/// symbols and returns to idle. Otherwise it stores data as lastSpin together with the new
		/// balance, which every later handler reads.
		/// </summary>
		protected void OnSpinResult(SpinVO data)
		{
			if (data.error == ServerManager.ERROR_NOT_ENOUGH_MONEY)
			{
				DialogManager.Instance.ShowDialog(DialogManager.DialogType.NOT_ENOUGHT_MONEY, BalancePanel.OnStore);
				_machine.Reset();
				_machine.SetSymbols(PreferencesManager.Instance.GetReelsSymbols());
				guiController.SetState(ReelsGuiController.STATE_IDLE, false);
				guiController.SetBalance(data.balance);
				return;
			}

			guiController.SetState(ReelsGuiController.STATE_SPINNING_CAN_STOP, false);

			// For a paid spin the previous balance minus the stake is shown while the reels run.
			// For example, balance 200 with 10 lines × bet 5 shows 150. At this point
			// _playerData.balance has not yet been replaced by data.balance.
			if (data.totalFS <= 0 || data.playedFS <= 0)
			{
				guiController.SetBalance(_playerData.balance - data.lines * data.bet);
			}

			guiController.SetFSFlag(data.totalFS > 0);

			// Builds a one-line summary of symbols, line wins, free spins and instant bonus for
			// the debug log.
			string results = string.Empty;
			for (int i = 0; i < data.elements.Length; ++i)
			{
				results += data.elements[i] + " ";
			}
			results += ". TotalWin is " + data.totalWin;
			if (data.wins != null)
			{
				results += ". Line wins: ";
				for (int i = 0; i < data.wins.Length; ++i)
				{
					results += "line " + data.wins[i].line + " from " + data.wins[i].from + " count " + data.wins[i].count + " win " + data.wins[i].win + "; ";
				}
			}
			results += ". FS section: add is " + data.addFS + ", total is " + data.totalFS + ", played is " + data.playedFS + ", total fs win is " + data.winFS + ".";
			if (data.instantBonus != null)
			{
				results += "Instant bonus data: [";
				for (int i = 0; i < data.instantBonus.Length; ++i)
				{
					results += data.instantBonus[i] + ",";
				}
				results += "].";
			}
			else
			{
				results += " No instant bonus.";
			}
			Debug.Log(results);

			_machine.SetResults(data.elements);

			_playerData.lastSpin = data;
			_playerData.balance = data.balance;

			// Saved so that Awake can restore these symbols the next time the scene opens.
			PreferencesManager.Instance.SetReelsSymbols(data.elements);
		}

		/// <summary>
		/// Called by the machine when the reels stop. On a win with no line wins, only the instant
		/// bonus is revealed. Otherwise line wins are shown. A spin with no win may show scatters,
		/// end free spins or schedule AutoSpin.
		/// </summary>
		protected void OnSpinComplete()
		{
			AudioManager.Instance.StopGameplaySFXes();

			if (_playerData.lastSpin.totalWin > 0)
			{
				if (_playerData.lastSpin.wins == null || _playerData.lastSpin.wins.Length == 0)
				{
					if (HasInstantBonus())
					{
						ShowInstantBonus();
					}
				}
				else
				{
					guiController.SetState(HasInstantBonus() ? ReelsGuiController.STATE_SHOW_WIN_BEFORE_INSTANT_BONUS : ReelsGuiController.STATE_SHOW_WIN, false);
					// The instant-bonus share is instantBonus[0] × bet × lines, times fsMultiplier
					// during free spins, and is held back until revealed. For example, totalWin
					// 500 with instantBonus[0] 2, bet 5 and 20 lines holds back 200 and shows 300.
					long instantBonusWin = HasInstantBonus() ? _playerData.lastSpin.instantBonus[0] * _playerData.lastSpin.bet * _playerData.lastSpin.lines : 0;
					if (IsFreeSpinsRunning())
					{
						instantBonusWin *= _automatData.fsMultiplier;
					}
					guiController.SetWin(_playerData.lastSpin.totalWin - instantBonusWin, IsFreeSpinsRunning() ? _automatData.fsMultiplier : 1);
					guiController.AnimateWin();
					guiController.SetWinLabel(LocalizationManager.Instance.GetText("win"));

					// Quick show in autoplay or free spins. Update starts the next spin once all
					// wins are shown.
					highlightController.ShowWins(_playerData.lastSpin.wins, _automatData.Autoplay || IsFreeSpinsRunning(), IsFreeSpinsRunning() ? _automatData.fsMultiplier : 1);

					// The spin button is relabelled so the next press leads to scatters or the
					// instant bonus instead of collect and risk.
					if (_playerData.lastSpin.addFS > 0 || HasInstantBonus())
					{
						guiController.SetSpinTF(LocalizationManager.Instance.GetText("free_spins_spin_btn"));
					}
					else
					{
						guiController.AnimateCollectAndRisk();
					}
				}
			}
			else
			{
				guiController.SetState(ReelsGuiController.STATE_IDLE, false);
				
				if (_playerData.lastSpin.addFS > 0)
				{
					guiController.SetSpinTF(LocalizationManager.Instance.GetText("free_spins_spin_btn"));
					highlightController.HighlightScatters(_playerData.lastSpin.elements, _automatData.scatter);
				}
				else if (_playerData.lastSpin.totalFS > 0 && _playerData.lastSpin.playedFS >= _playerData.lastSpin.totalFS)
				{
					// With zero free-spins winnings the end popup is skipped.
					if (_playerData.lastSpin.winFS > 0)
					{
						AudioManager.Instance.PlayFreeSpinsEnd();
						_fsPopup = DialogManager.Instance.ShowFSPopup(DialogManager.FreeSpinsType.FREE_SPINS_END, _playerData.lastSpin.winFS, OnFSEnd);
					}
					else
					{
						OnFSEnd();
					}
				}
				else if (_automatData.Autoplay || (_playerData.lastSpin.totalFS > 0 && _playerData.lastSpin.playedFS < _playerData.lastSpin.totalFS))
				{
					Invoke("AutoSpin", AUTOPLAY_INTERSPIN_DELAY);
				}
			}

			// Refreshes the remaining-spins counter, for example totalFS 10 and playedFS 4 shows
			// 6.
			if (_playerData.lastSpin.totalFS > 0 && _playerData.lastSpin.playedFS < _playerData.lastSpin.totalFS)
			{
				guiController.AnimateTotalBet();
				guiController.SetTotalBet(_playerData.lastSpin.totalFS - _playerData.lastSpin.playedFS);
			}
		}

		/// <summary>
		/// True from the first played free spin through the last. With a total of 10, playedFS 0
		/// means awarded but not started, while 1 to 10 count as running.
		/// </summary>
		protected bool IsFreeSpinsRunning()
		{
			return _playerData.lastSpin.totalFS > 0 && _playerData.lastSpin.playedFS > 0 && _playerData.lastSpin.playedFS <= _playerData.lastSpin.totalFS;
		}

		protected bool HasInstantBonus()
		{
			return _playerData.lastSpin.instantBonus != null && _playerData.lastSpin.instantBonus.Length > 0;
		}

		protected void OnInstantBonusSelected()
		{
			bigWinPopup.Complete();
		}

		/// <summary>
		/// Disables the GUI so OnSpin ignores input while a symbol is chosen. The machine later
		/// raises InstantBonusSelected and InstantBonusBanged.
		/// </summary>
		protected void ShowInstantBonus()
		{
			guiController.SetState(ReelsGuiController.STATE_DISABLE, false);
			_machine.HighlightInstantBonus(_automatData.instantBonus);
			bigWinPopup.SetText(LocalizationManager.Instance.GetText("choose_instant_bonus"));
			bigWinPopup.Play(false, false);
			highlightController.InstantBonusShowStarted();
			AudioManager.Instance.PlayInstantBonusWin();
		}

		/// <summary>
		/// Shows the full totalWin, now including the bonus share held back in OnSpinComplete. The
		/// GUI is re-enabled only if the highlight returns a positive delay.
		/// </summary>
		protected void OnInstantBonusBanged(Vector2 symbolPosition)
		{
			guiController.SetWin(_playerData.lastSpin.totalWin, IsFreeSpinsRunning() ? _automatData.fsMultiplier : 1);
			guiController.AnimateWin();
            guiController.SetWinLabel(LocalizationManager.Instance.GetText("win"));
			AudioManager.Instance.PlayInstantBonusBang();
			float delay = highlightController.ShowInstantBonusWin(symbolPosition, _playerData.lastSpin.instantBonus);
			if (delay > 0)
			{
				Invoke("EnableGuiAfterInstantBonus", delay);
			}
		}

		/// <summary>
		/// During free spins returns to idle so Update can continue automatically. Otherwise it
		/// shows the win state for collect or risk.
		/// </summary>
		protected void EnableGuiAfterInstantBonus()
		{
			guiController.SetState(IsFreeSpinsRunning() ? ReelsGuiController.STATE_IDLE : ReelsGuiController.STATE_SHOW_WIN, false);
			guiController.SetSpinTF(LocalizationManager.Instance.GetText("spin").ToUpper());
		}

		protected void AutoSpin()
		{
			OnSpin(SPIN_FORCED);
		}

		protected void OnPlayerDataUpdated() {
			guiController.SetBalance(_playerData.balance);
		}

		protected void OnExit(Dialog dialog = null)
		{
			Application.Quit();
		}
	}
}
