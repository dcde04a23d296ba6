/*
 * Animates one slot-machine reel strip built from pooled Symbol objects. The symbol array holds
 * one hidden slot above and one below the visible rows. While spinning, Update slides every symbol
 * down; each time one symbol height has passed, it returns the bottom one to its per-ID pool and
 * draws a new one at the top from the reel's tape. Setup needs SetupSymbolsPrefabs and
 * SetSymbolHeight before CreateSymbols. A spin runs StartSpin, SetResult, then StopSpin, after
 * which three draws come from the result and one more tape draw lands the reel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolleLor
{
    public class Reel : MonoBehaviour
    {
        private float _speed;
        private float _symbolHeight;
        private Dictionary<uint, Symbol> _symbolPrefabs;
        private Dictionary<uint, List<Symbol>> _symbolsPool;
        private Symbol[] _symbols;

        private float _offsetY;
        private bool _stopping = false;
        public bool IsSpinning { get; private set; }
        /// <summary>
        /// Excludes the hidden slot at each end, so visible row r is _symbols[r + 1].
        /// </summary>
        public int SymbolsAmount { get { return _symbols.Length - 2; } }

        /// <summary>
        /// Symbol IDs in strip order; _curTapePos indexes it and moves downward, wrapping to the
        /// end, as new symbols enter at the top.
        /// </summary>
        private uint[] _tape;
        private int _curTapePos;

        /// <summary>
        /// -1 means spin freely, 1 to 3 counts result symbols still to draw, and 0 means the next
        /// draw lands the reel.
        /// </summary>
        private int _leftGenerations = -1;
        private uint[] _combination;

        private float _curSpeed;

        private uint _wildID;
        private uint _scatterID;

        private uint _instantBonusID;

        private void Start()
        {
            IsSpinning = false;
            _offsetY = 0;
        }


        private void OnDestroy()
        {
            for (int i = 0; i < _symbols.Length; i++)
            {
                _symbols[i] = null;
            }
            _symbols = new Symbol[0];
        }

        private void Update()
        {
            if (IsSpinning && !_stopping)
            {
                // Accelerates by three times the target speed per second, reaching _speed in about
                // a third of a second, e.g. a target of 30 adds 1.5 per frame at 60 fps.
                if (_speed > _curSpeed)
                {
                    _curSpeed += Time.deltaTime * _speed * 3;                    
                }
                float delta = Time.deltaTime * _curSpeed;
                int iSymbols = _symbols.Length;
                for (int i = 0; i < iSymbols; i++)
                    _symbols[i].transform.Translate(Vector3.down * delta);

                _offsetY += delta;
                // Each symbol height of travel recycles one slot; the leftover is kept by
                // subtracting _symbolHeight below, so spacing stays even across frames.
                if (_offsetY > _symbolHeight)
                {
                    uint id;
                    bool emergencyStop = false;
                    bool last = false;
                    if (_leftGenerations > 0)
                    {
                        // Result entries are drawn last first: StopSpin sets 3, giving
                        // _combination[2], then [1], then [0]; each pushes the earlier ones down,
                        // and the one tape symbol drawn after them leaves rows 1 to 3 showing the
                        // result in order.
                        id = _combination[_leftGenerations-1];
                        _leftGenerations--;
                        if (_leftGenerations == 0)
                        {
                            last = true;
                        }
                    }
                    else
                    {
                        _curTapePos--;
                        if (_curTapePos < 0)
                        {
                            _curTapePos = _tape.Length - 1;
                        }
                        id = _tape[_curTapePos];
                        // True only on the tape draw right after the last result symbol, which is
                        // the step that lands the reel.
                        emergencyStop = _leftGenerations == 0;
                    }

                    FreeSymbol(iSymbols - 1);

                    for (int i = iSymbols - 1; i > 0; --i)
                    {
                        _symbols[i] = _symbols[i - 1];
                    }

                    _symbols[0] = GetSymbol(id);
                    // After the shift, _symbols[1] is the former top symbol, and the new one is
                    // placed exactly one height above it.
                    _symbols[0].transform.localPosition = _symbols[1].transform.localPosition + Vector3.up * _symbolHeight;

                    if (last)
                    {
                        // Re-syncs the tape position to the symbols now in slots 1 to 3 so later
                        // tape draws continue in strip order; if no run matches, drawing restarts
                        // from index 0.
                        RefreshTapePosition();
                    }

                    _offsetY -= _symbolHeight;

                    if (emergencyStop)
                    {
                        for (int i = 0; i < iSymbols; i++)
                        {
                            // Moves every symbol back up by the overshoot over 0.2 s, snapping the
                            // strip onto the grid; IsSpinning clears only when Stopped runs after
                            // the same 0.2 s.
                            _symbols[i].transform.DOLocalMoveY(_symbols[i].transform.localPosition.y + _offsetY, 0.2f).SetEase(Ease.OutCirc);
                        }
                        _stopping = true;
                        _offsetY = 0;
                        _leftGenerations = -1;
                        Invoke("Stopped", 0.2f);
                    }                    
                }                
            }
        }

        /// <summary>
        /// Continues from the visible symbols: it finds their place on the tape, then replaces the
        /// hidden top slot with the tape symbol just before them, so the strip scrolls in tape
        /// order.
        /// </summary>
        public void StartSpin()
        {
            IsSpinning = true;
            _stopping = false;
            _curSpeed = 0;

            RefreshTapePosition();
            
            FreeSymbol(0);

            _curTapePos--;
            if (_curTapePos < 0)
            {
                _curTapePos = _tape.Length - 1;
            }

            _symbols[0] = GetSymbol(_tape[_curTapePos]);
            _symbols[0].transform.localPosition = _symbols[1].transform.localPosition + Vector3.up * _symbolHeight;
        }
        /// <summary>
        /// Keeps a reference to the array, not a copy; the spin reads indexes 0 to 2, so it needs
        /// at least three entries and must be set before StopSpin.
        /// </summary>
        public void SetResult(uint[] result)
        {
            _combination = result;
        }
        public void StopSpin()
        {                        
            // Only schedules the stop; the reel keeps moving through three result draws and one
            // tape draw before landing.
            _leftGenerations = 3;        
        }

        private void Stopped()
        {
            IsSpinning = false;
            _stopping = false;
        }

        /// <summary>
        /// Swaps only the visible rows whose IDs differ and places each replacement straight on the
        /// grid; symbols needs at least SymbolsAmount entries, top row first.
        /// </summary>
        public void SetSymbols(uint[] symbols)
        {
            for (int i = 1; i <= SymbolsAmount; i++)
            {
                if (_symbols[i].id == symbols[i - 1])
                    continue;

                FreeSymbol(i);
                _symbols[i] = GetSymbol(symbols[i - 1]);
                _symbols[i].transform.localPosition = new Vector3(0, _symbolHeight * (1 - i), 0);
            }
        }
        public uint[] GetSymbolsIds()
        {
            uint[] result = new uint[SymbolsAmount];
            for (int i = 0; i < SymbolsAmount; i++)
            {
                result[i] = _symbols[i + 1].id;
            }
            return result;
        }

        public Symbol[] GetSymbols()
        {
            Symbol[] result = new Symbol[SymbolsAmount];
            for (int i = 0; i < SymbolsAmount; i++)
            {
                result[i] = _symbols[i + 1];
            }
            return result;
        }

        public Reel SetSymbolHeight(float height)
        {
            _symbolHeight = height;
            return this;
        }
        public Reel SetReelSpeed(float speed)
        {
            _speed = speed;
            return this;
        }

        /// <summary>
        /// Builds prefab and pool entries only for IDs found on the tape, taking each prefab from
        /// symbolPrefabs at the index equal to its ID, and pre-creates one instance per ID. An ID
        /// not on this reel's tape cannot be drawn later, because GetSymbol indexes the pool
        /// directly.
        /// </summary>
        public Reel SetupSymbolsPrefabs(uint[] tape, Symbol[] symbolPrefabs)
        {
            _symbolPrefabs = new Dictionary<uint, Symbol>();
            _symbolsPool = new Dictionary<uint, List<Symbol>>();
            _tape = tape;

            for (int i = 0; i < _tape.Length; ++i)
            {
                if (!_symbolPrefabs.ContainsKey(_tape[i]))
                {
                    _symbolPrefabs.Add(_tape[i], symbolPrefabs[_tape[i]]);
                    var symbols = new List<Symbol>();
                    symbols.Add(CreateSymbol(_tape[i]));
                    _symbolsPool.Add(_tape[i],symbols);                    
                }                
            }            

            return this;
        }

        public Reel CreateSymbols(uint totalSymbols)
        {
            _symbols = new Symbol[totalSymbols + 2];            
            
            // Picks a random start on the tape and fills the slots with consecutive tape IDs,
            // wrapping at the end and laying them out top down, e.g. height 2 with three visible
            // rows gives y = 2, 0, -2, -4, -6.
            int startPos = Random.Range(0, _tape.Length);
            for (int i = 0; i < totalSymbols+2; i++)
            {                
                _symbols[i] = GetSymbol(_tape[(startPos+i) % _tape.Length]);
                _symbols[i].transform.localPosition = new Vector3(0, _symbolHeight * (1 - i), 0);
            }
            return this;
        }

        /// <summary>
        /// Puts every symbol back on the grid, returns it to idle and drops instant-bonus selection
        /// handlers, then clears the spin flags.
        /// </summary>
        public Reel Reset()
        {
            for (int i = 0; i < _symbols.Length; ++i)
            {
                _symbols[i].transform.localPosition = new Vector3(0, _symbolHeight * (1 - i), 0);
                _symbols[i].Idle();        
                if (_symbols[i] is InstantBonusSymbol)                
                    (_symbols[i] as InstantBonusSymbol).ClearSelectedHandler();                                        
            }

            IsSpinning = false;
            _stopping = false;
            _offsetY = 0;

            return this;
        }

        /// <summary>
        /// index is the visible row counted from 0; the returned value is the highlight duration
        /// from Symbol.
        /// </summary>
        public float HighlightSymbol(int index)
        {                     
            return _symbols[index + 1].Highlight();
        }

        public float HighlightScatter(int index)
        {            
            return _symbols[index + 1].ScatterHighlight();
        }

        public InstantBonusSymbol HighlightInstantBonus(int index)
        {
            if (_symbols[index + 1] is InstantBonusSymbol)
            {                
                (_symbols[index + 1] as InstantBonusSymbol).HighlightInstantBonus();
                return _symbols[index + 1] as InstantBonusSymbol;
            }
            return null;
        }

        public void MakeOpaque(int index)
        {
            _symbols[index + 1].MakeOpaque();
        }
        

        // symbols pool
        protected Symbol GetSymbol(uint id)
        {            
            // When the pool for this ID is empty, another instance is created, so each pool grows
            // to the most copies of that ID ever out at once.
            if (_symbolsPool[id].Count == 0)            
                return CreateSymbol(id);                                            

            Symbol symbol = _symbolsPool[id][0];
            symbol.gameObject.SetActive(true);
            _symbolsPool[id].RemoveAt(0);
            return symbol;
        }

        protected void FreeSymbol(int index)
        {
            // A symbol whose Start has not run has no cached Animator yet, so Idle is skipped for
            // it.
            if (_symbols[index].Initialized)
                _symbols[index].Idle(true);
            _symbols[index].gameObject.SetActive(false);
            _symbolsPool[_symbols[index].id].Add(_symbols[index]);
            _symbols[index] = null;
        }

        protected Symbol CreateSymbol(uint id)
        {
            if (!_symbolPrefabs.ContainsKey(id))
            {
                throw new Exception("Reel.CreateSymbol: No available symbol in _symbolPrefabs for " + id);
            }
            Symbol symbol = Instantiate(_symbolPrefabs[id], Vector3.zero, Quaternion.identity);
            symbol.transform.SetParent(gameObject.transform);
            symbol.transform.localScale = gameObject.transform.localScale;            

            return symbol;
        }

        /// <summary>
        /// Finds the first tape index where three consecutive tape entries, wrapping past the end,
        /// match _symbols[1] to _symbols[3]; reading slot 3 means the reel needs at least four
        /// slots.
        /// </summary>
        protected void RefreshTapePosition()
        {            
            _curTapePos = 0;
            for (int i = 0; i < _tape.Length; i++)
            {
                if (_tape[i] == _symbols[1].id && _tape[(i + 1) % _tape.Length] == _symbols[2].id && _tape[(i + 2) % _tape.Length] == _symbols[3].id)
                {
                    _curTapePos = i;
                    break;
                }
            }
        }
    }
}
