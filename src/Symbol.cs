/*
 * Base reel symbol that plays idle, highlight or scatter states on its Animator and fades its
 * sprites. Start caches the Animator and sprite renderers and sets Initialized, and Reel checks
 * that flag before calling Idle. Both highlight methods return a duration looked up by id.
 */
using DG.Tweening;
using UnityEngine;

namespace SolleLor
{
    public class Symbol : MonoBehaviour
    {
        public const string STATE_IDLE = "Idle";
        public const string STATE_WIN = "Highlight";
        public const string STATE_SCATTER = "Scatter";
        /// <summary>
        /// Also keys the reel's pools and indexes HIGHLIGHT_TIMES.
        /// </summary>
        public uint id;
        protected Animator _animator;
        protected SpriteRenderer[] _spriteRenderers;
        protected bool _needToResetRenderers;

        public bool Initialized { get; protected set; }
        

        //timings for highlight animations
        protected readonly float[] HIGHLIGHT_TIMES = new float[]
        {
            2,
            1,
            1,
            1.83f,
            1.5f,
            1.1f,
            1.667f,
            1.667f,
            1.333f,
            2.625f,
            2.5f
        };

        private void Start()
        {
            Initialize();
        }
        protected void Initialize()
        {
            _animator = GetComponent<Animator>();
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            Initialized = true;
        }

        public float Highlight()
        {
            _animator.Play(STATE_WIN, 0, 0);
            // The table has 11 entries, so id must be 0 to 10 or this throws.
            return HIGHLIGHT_TIMES[id];
        }
        public void MakeOpaque()
        {
            // Fades every sprite to 0.15 alpha over 0.2 s and sets a flag, so the next Idle fades
            // them back to full.
            _needToResetRenderers = true;
            for (int i = 0; i < _spriteRenderers.Length; ++i)
                _spriteRenderers[i].DOFade(0.15f, 0.2f);
        }

        public float ScatterHighlight()
        {                                 
            _animator.Play(STATE_SCATTER, 0, 0);
            return HIGHLIGHT_TIMES[id];
        }
        /// <summary>
        /// Virtual so subclasses can extend it; the base ignores removedFromReel.
        /// </summary>
        public virtual void Idle(bool removedFromReel = false)
        {            
            if (_needToResetRenderers)
            {
                _needToResetRenderers = false;
                for (int i = 0; i < _spriteRenderers.Length; ++i)
                    _spriteRenderers[i].DOFade(1, 0.2f);
            }
            _animator.Play(STATE_IDLE);
        }
    }
}
