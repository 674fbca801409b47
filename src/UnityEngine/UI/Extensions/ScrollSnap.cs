/*
 * Snaps a ScrollRect to pages. Init records the content's local position for each child page, then
 * drag events pick a target page that Update eases toward. A short, quick drag past the threshold
 * moves one page; any other release settles on the nearest recorded position. Page dots in
 * Pagination and the optional next and previous buttons follow the current page, which is worked
 * out from the content's offset. Init has to run before dragging or paging, because it fills the
 * position list and the container size those steps rely on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Pages are the direct children of the ScrollRect content. Page numbers used with the page
    /// dots count from 1; CurrentScreen and the next/previous methods count from 0.
    /// </summary>
    [RequireComponent(typeof (ScrollRect))]
    [AddComponentMenu("UI/Extensions/Scroll Snap")]
    public class ScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        private Transform _screensContainer;
        /// <summary>
        /// Page count, taken from the content's child count in Init.
        /// </summary>
        private int _screens = 1;
        /// <summary>
        /// 1-based page that Init moves to.
        /// </summary>
        private int _startingScreen = 1;

        /// <summary>
        /// While the timer flag is set, Update counts frames into _fastSwipeCounter; a release
        /// within _fastSwipeTarget frames (30) can count as a fast swipe.
        /// </summary>
        private bool _fastSwipeTimer = false;

        private int _fastSwipeCounter = 0;
        private int _fastSwipeTarget = 30;

        // if the swipe was faster than this, go to next page
        public bool UseFastSwipe = true;

        /// <summary>
        /// Distance in content local units that a quick drag must cover to count as a fast swipe.
        /// </summary>
        public int FastSwipeThreshold = 100;

        /// <summary>
        /// Content local positions, one per page, in order of normalized scroll position from 0 to
        /// 1.
        /// </summary>
        private List<Vector3> _positions;

        private ScrollRect _scroll_rect;
        /// <summary>
        /// Update eases the content toward _lerp_target for as long as _lerp is set.
        /// </summary>
        private Vector3 _lerp_target;
        private bool _lerp;
        /// <summary>
        /// Content extent from its RectTransform offsets; CurrentScreenFrac divides the offset by
        /// it to get a fractional page.
        /// </summary>
        private int _containerSize;
        /// <summary>
        /// True between gestures; the first OnDrag of a gesture clears it, and that is when the
        /// OnBeginDrag setup runs.
        /// </summary>
        private bool _startDrag = true;
        private Vector3 _startPosition = new Vector3();
        /// <summary>
        /// Last fractional page computed by CurrentScreenFrac.
        /// </summary>
        public float localCurrentScreen;
        public bool vertical = false;

        [Tooltip("The gameobject that contains toggles which suggest pagination. (optional)")]
        public GameObject Pagination;

        [Tooltip("Button to go to the next page. (optional)")]
        public GameObject NextButton;

        [Tooltip("Button to go to the previous page. (optional)")]
        public GameObject PrevButton;

        /// <summary>
        /// Page at drag start, so the swipe commands step one page from where the drag began.
        /// </summary>
        private int _currentScreen;

        private bool initialised;

        public Transform screensContainer
        {
            get
            {
                return _screensContainer;
            }
        }

        public void Init()
        {
            // Repeat calls return here, so the button listeners are added only once.
            if (initialised)
                return;
 
            _scroll_rect = gameObject.GetComponent<ScrollRect>();
            _screensContainer = _scroll_rect.content;
 
            _screens = _screensContainer.childCount;
 
            _lerp = false;
 
            _positions = new List<Vector3>();
 
 
            if (_screens > 0) {
 
                // Sets the scroll to each page in turn and records where that leaves the content;
                // with 4 pages the normalized positions are 0, 1/3, 2/3 and 1, and
                // Max(_screens-1,1) avoids dividing by zero when there is only one page.
                for (var i = 0; i < _screens; i++)
                {
                    if (vertical) {
                        _scroll_rect.verticalNormalizedPosition = (float) i/(float) Mathf.Max(_screens-1, 1);
                    } else {
                        _scroll_rect.horizontalNormalizedPosition = (float) i/(float) Mathf.Max(_screens-1, 1);
                    }
                    _positions.Add(_screensContainer.localPosition);
                }
            }
 
            if (vertical) {
                // Moves to the starting page; a _startingScreen of 1 gives normalized position 0.
                _scroll_rect.verticalNormalizedPosition = (float) (_startingScreen - 1) /(float) Mathf.Max(_screens - 1, 1);
            } else {
                _scroll_rect.horizontalNormalizedPosition = (float) (_startingScreen - 1) /(float) Mathf.Max(_screens - 1, 1);
            }
 
            if (vertical) {
                // Vertical takes the height between the offsets; horizontal takes offsetMax.x, the
                // value CurrentScreenFrac later divides offsetMin.x by.
                _containerSize = (int) (_screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.y - _screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.y);
            } else {
                _containerSize = (int) _screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.x;
            }
 
            // Lights the dot for the page reached after the move above.
            ChangeBulletsInfo(CurrentScreen());
 
            if (NextButton) {
                NextButton.GetComponent<Button>().onClick.AddListener(delegate { NextScreen(); });
            }
            if (PrevButton) {
                PrevButton.GetComponent<Button>().onClick.AddListener(delegate { PreviousScreen(); });
            }
 
            initialised = true;
        }

        /// <summary>
        /// Starts easing to page index, or to the current page when index is -1. It first jumps the
        /// content to the first or last recorded position, depending on which half of the list
        /// index falls in, so the ease runs from that end. In vertical mode index is mirrored, so
        /// with 5 pages index 0 targets _positions[4].
        /// </summary>
        public void SetIndex(int index=-1) 
        {
            if (index == -1)
            {
                index = CurrentScreen();
            }

            if (vertical)
            {
                index = _positions.Count - 1 - index;
            }
            _lerp = true;
            _lerp_target = _positions[index];

            var containerIndex = index < _positions.Count / 2 ? 0 : _positions.Count - 1;
            _screensContainer.localPosition = _positions[containerIndex];

        }

        void Update()
        {
            if (_lerp)
            {
                // Each frame closes a fraction 7.5 times the unscaled frame time of the gap, about
                // 12.5% at 60 fps, so paging still moves while Time.timeScale is 0.
                _screensContainer.localPosition = Vector3.Lerp(_screensContainer.localPosition, _lerp_target, 7.5f*Time.unscaledDeltaTime);
                // Easing stops within 0.005 units, but the dots update from 10 units out, so they
                // change before the motion fully ends.
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 0.005f)
                {
                    _lerp = false;
                }
                if (Vector3.Distance(_screensContainer.localPosition, _lerp_target) < 10)
                {
                    ChangeBulletsInfo(CurrentScreen());
                }
            }
            if (_fastSwipeTimer)
            {
                // Counts frames rather than seconds, so 30 frames is half a second at 60 fps.
                _fastSwipeCounter++;
            }
        }

        public void NextScreen()
        {
            // CurrentScreen is 0-based, so the following page is _positions[CurrentScreen() + 1],
            // and its 1-based dot is CurrentScreen() + 2.
            if (CurrentScreen() < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() + 1];
                ChangeBulletsInfo(CurrentScreen() + 2);
            }
        }

        public void PreviousScreen()
        {
            if (CurrentScreen() > 0)
            {
                _lerp = true;
                _lerp_target = _positions[CurrentScreen() - 1];
                // CurrentScreen() here equals the 1-based dot number of the previous page.
                ChangeBulletsInfo(CurrentScreen());
            }
        }

        /// <summary>
        /// The swipe variants step from _currentScreen, the page recorded at drag start, rather
        /// than from the live page.
        /// </summary>
        private void NextScreenCommand()
        {
            if (_currentScreen < _screens - 1)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen + 1];
                ChangeBulletsInfo(_currentScreen + 1);
            }
        }

        private void PrevScreenCommand()
        {
            if (_currentScreen > 0)
            {
                _lerp = true;
                _lerp_target = _positions[_currentScreen - 1];
                ChangeBulletsInfo(_currentScreen - 1);
            }
        }

        // find the closest registered point to the releasing point
        private Vector3 FindClosestFrom(Vector3 start, List<Vector3> positions)
        {
            // With no recorded positions nothing beats infinity, so Vector3.zero is returned.
            Vector3 closest = Vector3.zero;
            var distance = Mathf.Infinity;

            foreach (Vector3 position in _positions)
            {
                if (Vector3.Distance(start, position) < distance)
                {
                    distance = Vector3.Distance(start, position);
                    closest = position;
                }
            }

            return closest;
        }

     // returns the current screen that the scroll snap is at
        public int CurrentScreen()
        {
            // Rounds the fractional page, so 1.4 gives 1 and 1.6 gives 2; Mathf.RoundToInt sends a
            // .5 value to the even neighbour.
            return Mathf.RoundToInt(CurrentScreenFrac());
        }
        
        public bool Dragging() 
        {
            // True from the first OnDrag of a gesture until OnEndDrag.
            return !_startDrag;
        }

        public bool Moving()
        {
            // Returns true only when neither a drag nor an ease is under way.
            return !Dragging() && !_lerp;
        }

        public float CurrentScreenFrac()
        {
            // Returns -1 before Init has set the container.
            if(_screensContainer == null)
            {
                return -1f;
            }
            var absPoz = 0f;
            var fracPos = 0f;
            if (vertical) {
                absPoz = Math.Abs(_screensContainer.gameObject.GetComponent<RectTransform>().offsetMax.y);
                
                // Scrolled fraction of the container times the page count: an offset of 600 with a
                // size of 1800 and 3 pages gives 1.0.
                fracPos = (absPoz/_containerSize) * _screens;
                localCurrentScreen = fracPos;
            } else {
                absPoz = Math.Abs(_screensContainer.gameObject.GetComponent<RectTransform>().offsetMin.x);
                fracPos = (absPoz/_containerSize) * _screens;
                localCurrentScreen = fracPos;
            }
            absPoz = Mathf.Clamp(absPoz, 0, _containerSize);

            return fracPos;
        }

        private void ChangeBulletsInfo(int currentScreen)
        {
            if (Pagination)
            {
                for (int i = 0; i < Pagination.transform.childCount; i++)
                {
                    // Dots are 1-based, so currentScreen 2 turns on child 1 and turns the others
                    // off; each child needs a Toggle.
                    Pagination.transform.GetChild(i).GetComponent<Toggle>().isOn = (currentScreen - 1) == i ? true : false;
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stores where the drag began, which the fast-swipe distance and velocity sampling
            // measure from, and restarts the frame counter.
            _startPosition = _screensContainer.localPosition;
            velocityPosition = _screensContainer.localPosition;
            _fastSwipeCounter = 0;
            _fastSwipeTimer = true;
            _currentScreen = CurrentScreen();

        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _startDrag = true;

            // Acts only when the ScrollRect allows movement on this snap's axis; otherwise the
            // content stays where the drag left it.
            if (!vertical && _scroll_rect.horizontal || vertical && _scroll_rect.vertical)
            {

                if (UseFastSwipe)
                {
                    // if fast swipe, then don't run normal end drag logic
                    fastSwipe = false;
                    _fastSwipeTimer = false;
                    
                    // A fast swipe needs both a release within _fastSwipeTarget frames and a move
                    // past FastSwipeThreshold, e.g. 150 units in 20 frames with the defaults.
                    if (_fastSwipeCounter <= _fastSwipeTarget)
                    {
                        if (vertical)
                        {
                            if (Math.Abs(_startPosition.y - _screensContainer.localPosition.y) > FastSwipeThreshold)
                            {
                                fastSwipe = true;
                            }
                        }
                        else if (Math.Abs(_startPosition.x - _screensContainer.localPosition.x) > FastSwipeThreshold)
                        {
                            fastSwipe = true;
                        }
                    }

                    if (fastSwipe)
                    {
                        if (vertical)
                        {
                            // A positive start-minus-current difference means the content moved
                            // toward negative values, which advances to the next page.
                            if (_startPosition.y - _screensContainer.localPosition.y > 0)
                            {
                                NextScreenCommand();
                            }
                            else
                            {
                                PrevScreenCommand();
                            }
                        }
                        else
                        {
                            if (_startPosition.x - _screensContainer.localPosition.x > 0)
                            {
                                NextScreenCommand();
                            }
                            else
                            {
                                PrevScreenCommand();
                            }
                        }
                    } 
                    else 
                    {
                        // Slow or short drags settle on the nearest page position.
                        _lerp = true;
                        _lerp_target = FindClosestFrom(_screensContainer.localPosition, _positions);
                    }
                }
                else 
                {
                    _lerp = true;
                    // Without fast swipe, the release point is pushed by the last drag velocity
                    // before the nearest page is chosen, so a flick carries further.
                    _lerp_target = FindClosestFrom(_screensContainer.localPosition + velocity, _positions);
                }
                
            
                
            }
        }
        /// <summary>
        /// Scaled content movement between drag events; OnDrag updates it, and a release without
        /// fast swipe adds it to the release point.
        /// </summary>
        public Vector3 velocity;
        Vector3 velocityPosition;
        bool fastSwipe;
  
        public float velocityScalerRate = 100f;

        public void OnDrag(PointerEventData eventData)
        {
            // E.g. a 20-unit move at a deltaTime of 0.02 with the default rate of 100 gives 40
            // units.
            velocity = (_screensContainer.localPosition - velocityPosition)*Time.deltaTime*velocityScalerRate;
            velocityPosition = _screensContainer.localPosition;
            // Dragging cancels any ease so that the pointer alone moves the content.
            _lerp = false;
            // Begin-drag setup runs here on the first drag event, because only OnEndDrag sets
            // _startDrag back to true.
            if (_startDrag)
            {
                OnBeginDrag(eventData);
                _startDrag = false;
            }
            
        }
    }
}
