/*
 * A reel symbol that becomes clickable only while highlighted. HighlightInstantBonus enables the
 * collider so OnMouseDown can raise SymbolSelected; BangInstantBonus turns it off and marks the
 * symbol banged, and Idle then keeps the bang pose until the symbol is removed from its reel.
 */
using UnityEngine;

namespace SolleLor {
    public class InstantBonusSymbol : Symbol
    {
        public const string STATE_HIGHLIGHT_INSTANT_BONUS = "Highlight";
        public const string STATE_BANG = "Bang";

        public delegate void SymbolSelectedHandler(InstantBonusSymbol symbol);

        public event SymbolSelectedHandler SymbolSelected;

        protected bool _banged = false;

        private void Start()
        {
            Initialize();

            GetComponent<BoxCollider2D>().enabled = false;
        }

        public void HighlightInstantBonus()
        {
            // Starts at a random normalized time in the first half of the clip, so several
            // highlighted symbols don't pulse in step.
            _animator.Play(STATE_HIGHLIGHT_INSTANT_BONUS, 0, UnityEngine.Random.Range(0, 0.5f));
            GetComponent<BoxCollider2D>().enabled = true;
        }

        public void BangInstantBonus()
        {
            _animator.Play(STATE_BANG, 0, 0);
            GetComponent<BoxCollider2D>().enabled = false;
            _banged = true;
        }

        public void ClearSelectedHandler()
        {
            SymbolSelected = null;
        }

        private void OnMouseDown()
        {
            if (SymbolSelected != null) SymbolSelected(this);
        }

        public override void Idle(bool removedFromReel = false)
        {
            if (removedFromReel || _banged == false)
            {
                base.Idle();
                _banged = false;
            }
        }
    }
}
