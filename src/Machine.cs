/*
 * Builds one Reel child per configured reel and drives a spin round over them. StartSpin starts
 * every reel and schedules StopSpin, which keeps rescheduling itself until SetResults has supplied
 * the outcome; it then stops the reels, and Update raises OnSpinComplete once no reel is spinning.
 * Symbol data crosses this class as flat arrays ordered reel by reel, top row first. After a spin,
 * HighlightInstantBonus wires clicks back to OnInstantBonusSelected, which bangs each instant
 * bonus symbol and raises the bang and selected events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolleLor {
    public class Machine : MonoBehaviour
    {
        public const float REF_RATIO = 1.7777778f; // aspect ratio for screen size of 1280x720

        /// <summary>
        /// Vertical distance between rows: row j of a reel sits symbolHeight * j below that reel's
        /// position.
        /// </summary>
        public float symbolHeight;
        /// <summary>
        /// These three arrays are indexed by reel and must have the same length, which
        /// ValidateFields enforces in Awake.
        /// </summary>
        public Vector2[] reelsPositions;
        public uint[] reelsSymbolsAmount;
        public float[] reelsSpeeds;
        public Symbol[] symbolPrefabs;

        public float SpinTime { get; set; }
        public float SpinAutoTime { get; set; }
        public bool IsAuto { get; set; }
        public bool IsStopping { get { return _isStopping; } }
        public bool HasResult { get { return _hasResult; } }
        public bool IsSpinning {
            get {
                for (int i = 0; i < _reels.Length; i++)
                {
                    if (_reels[i].IsSpinning) return true;
                }

                return false;
            }
        }

        public delegate void SpinCompleteHandler();
        public delegate void InstantBonusBangHandler(Vector2 symbolPosition);
        public delegate void InstantBonusSelectedHandler();

        public event SpinCompleteHandler OnSpinComplete;
        public event InstantBonusBangHandler InstantBonusBanged;
        public event InstantBonusSelectedHandler InstantBonusSelected;

        private Reel[] _reels;

        private bool _hasResult = false;
        private bool _isStopping = false;

        private void Awake()
        {
            // Runs before the loop, so mismatched inspector arrays throw before any reel is
            // created.
            ValidateFields();

            // Create Reels
            _reels = new Reel[reelsSpeeds.Length];
            for (int i = 0; i < _reels.Length; i++)
            {
                GameObject go = new GameObject("reel" + i);
                _reels[i] = go.AddComponent<Reel>();
                _reels[i].transform.SetParent(gameObject.transform);
                _reels[i].transform.localPosition = new Vector3(reelsPositions[i].x, reelsPositions[i].y, -1);

                _reels[i].SetReelSpeed(reelsSpeeds[i]).SetSymbolHeight(symbolHeight);
            }
        }

        private void Update()
        {
            // _isStopping is set only by StopSpin, so polling starts after the stop request;
            // clearing it before raising OnSpinComplete makes the event fire once per spin.
            if (_isStopping)
            {
                int i = 0;
                for (; i < _reels.Length; i ++)
                {
                    if (_reels[i].IsSpinning) break;
                }
                if (i == _reels.Length)
                {
                    _isStopping = false;
                    if (OnSpinComplete != null) OnSpinComplete();
                }
            }
        }

        public void ClearEventListeners()
        {
            InstantBonusBanged = null;
            InstantBonusSelected = null;
        }

        public void StartSpin()
        {
            // Reset clears _isStopping, so a spin started while the previous one was still
            // stopping won't report that old spin as complete.
            Reset();

            for (int i = 0; i < _reels.Length; i++)
            {
                _reels[i].StartSpin();
            }

            // Cleared so the scheduled StopSpin waits for a fresh SetResults rather than stopping
            // on the previous outcome.
            _hasResult = false;

            Invoke("StopSpin", IsAuto ? SpinAutoTime : SpinTime);
        }

        public void SetResults(uint[] result)
        {
            for (int i = 0; i < _reels.Length; i++)
            {
                // The flat result holds three ids per reel in reel order, e.g. reel 2 receives
                // result[6], result[7] and result[8], so the array needs at least three entries
                // per reel.
                _reels[i].SetResult(new uint[3] { result[i*3], result[i*3+1], result[i*3+2] });
            }

            _hasResult = true;
        }

        public void StopSpin()
        {
            // Without a result the stop is retried after the same delay, so the reels keep
            // spinning while the response is pending; once a result exists, any still-pending
            // scheduled call is cancelled so the reels aren't stopped a second time.
            if (!_hasResult)
            {
                Invoke("StopSpin", IsAuto ? SpinAutoTime : SpinTime);
                return;
            }
            else CancelInvoke("StopSpin");

            for (int i = 0; i < _reels.Length; i++)
            {
                _reels[i].StopSpin();
            }

            _isStopping = true;
        }

        public void SetPossibleSymbols(uint[][] reelsSymbols)
        {
            for (int i = 0; i < _reels.Length; i++)
            {
                // Each reel receives its own id list plus the shared prefabs, then creates
                // reelsSymbolsAmount[i] symbols.
                _reels[i].SetupSymbolsPrefabs(reelsSymbols[i], symbolPrefabs).CreateSymbols(reelsSymbolsAmount[i]);
            }
        }

        public Vector2[] GetSymbolsPositions()
        {
            // Positions are listed reel by reel, top row first, matching GetSymbols order; e.g. a
            // reel at (2, 1) with symbolHeight 1.5 and three symbols yields y values 1, -0.5 and
            // -2.
            Vector2[] positions = new Vector2[GetTotalSymbolsAmount()];
            int count = 0;
            for (int i = 0; i < reelsPositions.Length; i++)
            {
                for (int j = 0; j < reelsSymbolsAmount[i]; j ++)
                {
                    positions[count] = new Vector2(reelsPositions[i].x, reelsPositions[i].y - symbolHeight * j);
                    count ++;
                }
            }

            return positions;
        }

        public void SetSymbols(uint[] symbols)
        {
            // An empty array leaves the reels untouched; a non-empty one must hold at least the
            // sum of every reel's SymbolsAmount, consumed column by column.
            if (symbols.Length == 0)
                return;

            int count = 0;
            for (int i = 0; i < _reels.Length; i++)
            {
                int collumnSymbolsAmount = _reels[i].SymbolsAmount;
                uint[] collumnSymbols = new uint[collumnSymbolsAmount];
                for (int j = 0; j < collumnSymbolsAmount; j++)
                {
                    collumnSymbols[j] = symbols[count];
                    count++;
                }

                _reels[i].SetSymbols(collumnSymbols);
            }
        }

        public uint[] GetSymbols()
        {
            int totalSymbolsAmount = 0;
            for (int i = 0; i < _reels.Length; i++)
            {
                totalSymbolsAmount += _reels[i].SymbolsAmount;
            }

            uint[] result = new uint[totalSymbolsAmount];
            int count = 0;

            // Collect symbols on reels
            for (int i = 0; i < _reels.Length; i++)
            {
				Symbol[] collumnSymbols = _reels[i].GetSymbols();
				for (int j = 0; j < collumnSymbols.Length; j++)
				{
					result[count] = collumnSymbols[j].id;
					count ++;
				}
			}

            return result;
        }

        /// <summary>
        /// indeces holds one flat grid index per reel; only reels from 'from' to from + count - 1
        /// are highlighted, and the longest reported animation time is returned.
        /// </summary>
        public float HighlightSymbols(int[] indeces, int from, int count)
        {
            int index = 0;
            float animationTime = 0, tempTime = 0;

            for (int i = 0; i < _reels.Length; i ++)
            {
                // Subtracting the symbols of all earlier reels turns the flat index into a row:
                // with three symbols per reel, indeces[2] = 7 gives 7 - 6, row 1 of reel 2.
                if (i >= from && i < from + count)
                {
                    // Save max time of highlight symbols
                    tempTime = _reels[i].HighlightSymbol(indeces[i] - index);
                    if (tempTime > animationTime) animationTime = tempTime;
                }

                // Get real index with reels symbol pools
                index += (int)reelsSymbolsAmount[i];
            }

            return animationTime;
        }

        public float HighlightScatters(uint scatterId)
        {
            // Returns the time reported for the last matching scatter found, scanning reels and
            // then rows, or 0 if none match.
            float animationTime = 0;
			for (int i = 0; i < _reels.Length; i++)
			{
				Symbol[] collumnSymbols = _reels[i].GetSymbols();
				for (int j = 0; j < collumnSymbols.Length; j++)
				{
					if (collumnSymbols[j].id == scatterId)
					{
						animationTime = _reels[i].HighlightScatter(j);
					}
				}
			}

            return animationTime;
        }

        public void HighlightInstantBonus(uint ibId)
        {
			for (int i = 0; i < _reels.Length; i++)
			{
				Symbol[] collumnSymbols = _reels[i].GetSymbols();
				for (int j = 0; j < collumnSymbols.Length; j++)
				{
                    // Every matching symbol is subscribed and every other cell made opaque;
                    // OnInstantBonusSelected removes all the subscriptions again, so only the
                    // first click counts.
                    if (collumnSymbols[j].id == ibId)
                    {
						_reels[i].HighlightInstantBonus(j).SymbolSelected += OnInstantBonusSelected;
                    }
                    else _reels[i].MakeOpaque(j);
				}
			}
        }

        public void Reset()
        {
            _isStopping = false;

            for (int i = 0; i < _reels.Length; i++)
            {
                _reels[i].Reset();
            }
        }

        protected void ValidateFields()
        {
            int reelsAmount = reelsPositions.Length;
            if (reelsSymbolsAmount.Length != reelsAmount ||
                reelsSpeeds.Length != reelsAmount)
            {
                throw new UnityException("Different size of reels parameters");
            }
        }

        protected uint GetTotalSymbolsAmount()
        {
            uint result = 0;
            for (int i = 0; i < reelsSymbolsAmount.Length; i++)
            {
                result += reelsSymbolsAmount[i];
            }

            return result;
        }

        protected void OnInstantBonusSelected(InstantBonusSymbol symbol)
        {
            // The clicked symbol bangs at once; the others follow at 1 s, 1.5 s, 2 s and so on, in
            // reel-then-row order.
            float bangDelay = 1;
			for (int i = 0; i < _reels.Length; i++)
			{
				Symbol[] collumnSymbols = _reels[i].GetSymbols();
				for (int j = 0; j < collumnSymbols.Length; j++)
				{
					// Every instant bonus symbol loses its SymbolSelected handler first, so
					// further clicks during the bangs raise nothing.
					if (collumnSymbols[j] is InstantBonusSymbol)
					{
                        (collumnSymbols[j] as InstantBonusSymbol).ClearSelectedHandler();

						if (collumnSymbols[j] != symbol)
						{
							// The bang position uses the same formula as GetSymbolsPositions.
							StartCoroutine(BangInstantBonus(collumnSymbols[j] as InstantBonusSymbol,
										   new Vector2(reelsPositions[i].x, reelsPositions[i].y - symbolHeight * j),
										   bangDelay));
							bangDelay += 0.5f;
						}
						else
						{
							StartCoroutine(BangInstantBonus(collumnSymbols[j] as InstantBonusSymbol,
										   new Vector2(reelsPositions[i].x, reelsPositions[i].y - symbolHeight * j), 0));
						}
					}
				}
			}

            // StartCoroutine runs each bang only up to its WaitForSeconds, so this event is raised
            // before any symbol has banged.
            if (InstantBonusSelected != null)
                InstantBonusSelected();
        }

        protected IEnumerator BangInstantBonus(InstantBonusSymbol symbol, Vector2 symbolPosition, float delay)
        {
			yield return new WaitForSeconds(delay);

			symbol.BangInstantBonus();

            if (InstantBonusBanged != null)
				InstantBonusBanged(symbolPosition);
		}
    }
}
