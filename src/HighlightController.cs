/*
 * Plays back a spin's line wins one at a time, and separately shows scatter and instant-bonus
 * highlights. ShowWins resets the per-show state and calls ShowNextWin, which draws the line,
 * highlights symbols, plays audio and schedules HideWin with Invoke. HideWin clears the display
 * and advances the index, so the two methods drive each other until the last win, or endlessly
 * when loop is set. The scatter and instant-bonus shows set a "showing" flag at once and a
 * "showed" flag after a timed Invoke, and each has a Complete method that clears both flags and
 * cancels that Invoke. Complete stops everything, and OnDestroy calls it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace SolleLor {
public class HighlightController : MonoBehaviour
{
    private const float SHORT_ANIMTAION_TIME = 0.25f;
    private const float INSTANT_BONUS_SHOW_WIN_TIME = 2.5f;

	public LinesController linesController;
	public Machine machine;
	public BigWinMessage bigWinPopup;
	public Text[] instantBonusTexts;
	public bool loop;

	/// <summary>
	/// Wins of the current show; set to null by Complete, which makes ShowNextWin and HideWin stop
	/// the cycle.
	/// </summary>
	protected LineWinVO[] _wins;
	protected int _curWinIndex;
	/// <summary>
	/// False during the first pass over _wins and set when its last win is hidden; later looped
	/// passes skip the win sound and add nothing to _accumulatedReward.
	/// </summary>
	protected bool _allWinsShown;
	protected long _accumulatedReward;
	protected bool _isQuickShow;
	protected int _multiplier;
	protected bool _lineOfFiveShown;
	/// <summary>
	/// Selects which of instantBonusTexts the next ShowInstantBonusWin call fills; it goes back to
	/// 0 only in Complete.
	/// </summary>
	protected int _instantBonusShowIndex;

	public bool IsShowingWins { get; protected set; }
	public bool IsAllWinsShown { get { return _allWinsShown; } }
	public bool IsShowingScatters { get; protected set; }
	public bool ScattersShowed { get; protected set; }
	public bool IsShowingInstantBonus { get; protected set; }
	public bool InstantBonusShowed { get; protected set; }

    void Awake()
    {
        bigWinPopup.Reset();
        HideInstantBonusWins();
    }

	public void ShowWins(LineWinVO[] wins, bool isAutoplay, int mult)
	{
		// With an empty array nothing is shown or scheduled, and IsAllWinsShown stays false until
		// Complete.
		_curWinIndex = 0;
		_wins = wins;
		_allWinsShown = false;
		_accumulatedReward = 0;
		_isQuickShow = isAutoplay;
		_multiplier = mult;
		IsShowingWins = true;
		_lineOfFiveShown = false;
		ShowNextWin();
	}

	public void SetQuickShow(bool quickShow)
	{
		_isQuickShow = quickShow;
	}

	/// <summary>
	/// CancelInvoke with no name drops every pending HideWin, ShowNextWin, OnScattersShowed and
	/// OnInstantBonusShowed call on this component, so no scheduled step runs against the cleared
	/// state.
	/// </summary>
	public void Complete()
	{
		machine.Reset();
		CancelInvoke();
		linesController.Clear();
	    bigWinPopup.Complete();
		_allWinsShown = true;
		IsShowingWins = false;
		_wins = null;
        _instantBonusShowIndex = 0;
        HideInstantBonusWins();
	}

	void OnDestroy()
	{
		Complete();
	}

	protected void ShowNextWin()
	{
		if (_wins == null) {
			_allWinsShown = true;
			return;
		}
		if (_curWinIndex < _wins.Length)
		{
			// Delay until HideWin. A win with a negative line draws nothing and waits
			// SHORT_ANIMTAION_TIME, but on the first pass its amount still counts toward the
			// reward.
			var time = SHORT_ANIMTAION_TIME;
			if (_wins[_curWinIndex].line >= 0)
			{
				linesController.ShowWinLine(
					_wins[_curWinIndex].line, 
					_wins[_curWinIndex].from, 
					_wins[_curWinIndex].count, 
					_wins[_curWinIndex].win, 
					_multiplier
				);
				if (!_isQuickShow)
				{
					time = machine.HighlightSymbols(
						linesController.GetLineRoute(_wins[_curWinIndex].line), 
						_wins[_curWinIndex].from, 
						_wins[_curWinIndex].count
					);
					// On the first pass the line-win sound length plus 0.2 s replaces the symbol
					// highlight time; on looped passes the highlight time alone is used.
					if (!_allWinsShown)
					{
						time = AudioManager.Instance.PlayLineWin(_wins[_curWinIndex].symbol) + 0.2f;
					}
					// The five-of-a-kind popup fires at most once per ShowWins call and never in
					// quick show.
					if (_wins[_curWinIndex].count >= 5 && !_lineOfFiveShown)
					{
						bigWinPopup.SetText("5 " + LocalizationManager.Instance.GetText("of_a_kind").ToUpper());
						bigWinPopup.Play(true, true);
						AudioManager.Instance.PlayLineOfFiveWin();
						_lineOfFiveShown = true;
					}
				}
				else
				{
					// Quick show skips symbol highlighting and waits for the short sound plus 0.1
					// s.
					time = AudioManager.Instance.PlayShortLineWin() + 0.1f;
				}
			}
			if (!_allWinsShown)
			{
				_accumulatedReward += _wins[_curWinIndex].win;
			}

			Invoke("HideWin", time);
		}
	}

	protected void HideWin()
	{
		if (_wins == null) return;
		if (!_allWinsShown && (_curWinIndex + 1) == _wins.Length)
		{
			_allWinsShown = true;
		}
		linesController.Clear();
		machine.Reset();
		// After the last win the cycle ends unless loop is set; without loop IsShowingWins stays
		// true until Complete. With three wins, hiding index 2 wraps to 0 and the next pass runs
		// silently. A single win would be hidden and redrawn at once, so it waits 1 s first.
		if ((_curWinIndex + 1) == _wins.Length)
		{
			if (loop)
			{
				_curWinIndex = (_curWinIndex + 1) % _wins.Length;
				if (_wins.Length > 1)
				{
					ShowNextWin();
				} else {
					Invoke("ShowNextWin", 1f);
				}
			}
		} else {
			_curWinIndex = (_curWinIndex + 1) % _wins.Length;
			ShowNextWin();
		}
	}

    public void HighlightScatters(uint[] symbols, uint scatter)
    {
    	linesController.Clear();
        // The index in symbols is the cell number passed to DrawSymbolFrame, so every cell holding
        // the scatter symbol gets a yellow frame.
        for (int i = 0; i < symbols.Length; i++)
        {
            if (symbols[i] == scatter)
            {
                linesController.DrawSymbolFrame(i, Color.yellow);
            }
        }
		ScattersShowed = false;
		IsShowingScatters = true;
		var time = AudioManager.Instance.PlayScatterWin(scatter);
		machine.HighlightScatters(scatter);
        // ScattersShowed turns true only after the scatter sound's length has passed.
        Invoke ("OnScattersShowed", time);
    }

    protected void OnScattersShowed()
    {
        ScattersShowed = true;
    }

    public void CompleteScatters()
    {
		linesController.Clear();
		ScattersShowed = false;
		IsShowingScatters = false;
		CancelInvoke("OnScattersShowed");
    }

	public void InstantBonusShowStarted()
	{
		IsShowingInstantBonus = true;
	}

    public float ShowInstantBonusWin(Vector2 symbolPosition, long[] wins)
    {
        // The same index picks both the text and the amount, so the second call shows wins[1] in
        // instantBonusTexts[1].
        var textF = instantBonusTexts[_instantBonusShowIndex];
        textF.gameObject.SetActive(true);
        textF.text = Numbers.SplitNumberBy3Digits(wins[_instantBonusShowIndex]);
        // The symbol position is scaled by 150 per cell and lowered by 20, keeping z; for example,
        // (1, 2) lands at (150, 280).
        textF.transform.localPosition = new Vector3(
            symbolPosition.x * 150,
            symbolPosition.y * 150 - 20, 
            textF.transform.localPosition.z
        );
        textF.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        var col = textF.color;
        col.a = 0.01f;
        textF.color = col;

        // The first text is the main win: full opacity and a bouncing pulse that loops until the
        // text is hidden, when HideInstantBonusWins kills it. Later texts are dimmed.
        if (_instantBonusShowIndex == 0)
        {
            textF.DOFade(1f, 0.5f);
            textF.transform.DOScale(0.9f, 0.5f).SetEase(Ease.OutBounce);
            textF.transform.DOScale(1.1f, 0.5f).SetEase(Ease.OutBounce).SetLoops(-1, LoopType.Yoyo).SetDelay(0.5f);
            AudioManager.Instance.PlayInstantBonusCoins();
        }
        else
        {
            textF.DOFade(0.35f, 0.5f);
            textF.transform.DOScale(0.75f, 0.5f);
        }
        _instantBonusShowIndex++;

        // Only the second call schedules OnInstantBonusShowed and returns the wait time; every
        // other call returns -1.
        if (_instantBonusShowIndex == 2)
        {
            Invoke("OnInstantBonusShowed", INSTANT_BONUS_SHOW_WIN_TIME);
            return INSTANT_BONUS_SHOW_WIN_TIME;
        }
        return -1;
    }

    private void OnInstantBonusShowed()
    {
        InstantBonusShowed = true;
    }

    public void CompleteInstantBonus()
    {
        IsShowingInstantBonus = false;
        HideInstantBonusWins();
        InstantBonusShowed = false;
        CancelInvoke("OnInstantBonusShowed");
    }

    public void HideInstantBonusWins()
    {
        for (int i = 0; i < instantBonusTexts.Length; i++) 
        {
            if (instantBonusTexts[i] != null)
            {
                // Stops the first text's endless pulse, so a later bonus starts from a still text.
                DOTween.Kill(instantBonusTexts[i].transform);
                instantBonusTexts[i].gameObject.SetActive(false);
            }
        }
    }

} // class HighlightController

} // namespace SolleLor
