/*
 * Turns mouse or first-touch drags into one-frame swipe flags. A press starts a drag at its
 * position, and while the drag lasts, the delta from that start is measured. Once that delta's
 * length passes the dead zone, the larger axis picks the direction and the drag ends. Other
 * scripts poll the flags, which are true only during the frame the swipe is detected.
 */
using UnityEngine;

namespace SolleLor
{
    public class Swipe : MonoBehaviour
    {
        public const string SWIPE_RIGHT = "Swipe.SwipeRight";
        public const string SWIPE_LEFT = "Swipe.SwipeLeft";
        public const string SWIPE_UP = "Swipe.SwipeUp";
        public const string SWIPE_Down = "Swipe.SwipeDown";

        protected bool _tap, _swipeLeft, _swipeRight, _swipeUp, _swipeDown;
        protected bool _isDragging = false;
        protected Vector2 _startTouch, _swipeDelta;

        /// <summary>
        /// In screen pixels, the unit of the input positions compared against it.
        /// </summary>
        protected float _deadZone = 150.0f;
        public float DeadZone
        {
            get { return _deadZone; }
            set { _deadZone = value; }
        }

        public Vector2 SwipeDelta
        {
            get { return _swipeDelta; }
        }

        public bool SwipeLeft
        {
            get { return _swipeLeft; }
        }

        public bool SwipeRight
        {
            get { return _swipeRight; }
        }

        public bool SwipeDown
        {
            get { return _swipeDown; }
        }

        public bool SwipeUp
        {
            get { return _swipeUp; }
        }

        void Update()
        {
            _tap = _swipeDown = _swipeLeft = _swipeRight = _swipeUp = false;

            // desktop inputemulate touch    
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _tap = true;
                    _isDragging = true;
                    _startTouch = Input.mousePosition;
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // A release before the dead zone is passed ends the drag with no swipe.
                    Reset();
                }
            }

            // android touch emulation
            {
                if (Input.touches.Length > 0)
                {
                    if (Input.touches[0].phase == TouchPhase.Began)
                    {
                        _tap = true;
                        _isDragging = true;
                        _startTouch = Input.touches[0].position;
                    }
                    else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
                    {
                        Reset();
                    }
                }
            }

            _swipeDelta = Vector2.zero;
            if (_isDragging)
            {
                
                // When a touch is present its position is used; the mouse counts only while its
                // button is held.
                if (Input.touches.Length > 0)
                {
                    _swipeDelta = Input.touches[0].position - _startTouch;
                }
                else if (Input.GetMouseButton(0))
                {
                    _swipeDelta = (Vector2)Input.mousePosition - _startTouch;
                }
            }
           
            if (_swipeDelta.magnitude > _deadZone)
            {
                float x = _swipeDelta.x;
                float y = _swipeDelta.y;
                // Ties go to the vertical axis; e.g. delta (-200, 50) has length about 206, above
                // 150, and gives left, while (100, -120) gives down.
                if (Mathf.Abs(x) > Mathf.Abs(y))
                {
                    if (x < 0)
                        _swipeLeft = true;
                    else
                        _swipeRight = true;
                }
                else
                {
                    if (y < 0)
                        _swipeDown = true;
                    else
                        _swipeUp = true;
                }
                // Ends the drag, so a held press yields one swipe and another needs a new press.
                Reset();
            }
            
        }

        protected void Reset()
        {
            _startTouch = _swipeDelta = Vector2.zero;
            _isDragging = false;
        }
        
    }
}
