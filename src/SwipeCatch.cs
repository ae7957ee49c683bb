using System;
using UnityEngine;

/// <summary>
/// Reads a finger drag (press, then release) and tells its listeners the direction of the drag's
/// longer axis. Drags shorter than minSwipeLength pixels count as taps and are ignored.
/// </summary>
public class SwipeCatch : MonoBehaviour {
    [SerializeField] private float minSwipeLength = 50f;

    private Vector2 startPosition;
    private bool touching;
    private Action<SwipeControl.SWIPE_DIRECTION> OnSwipe;

    public void AddOnSwipe (Action<SwipeControl.SWIPE_DIRECTION> _OnSwipe) { OnSwipe += _OnSwipe; }

    private void Update () {
        if (Input.GetMouseButtonDown(0)) {
            touching = true;
            startPosition = Input.mousePosition;
        }
        if (touching && Input.GetMouseButtonUp(0)) {
            touching = false;
            Vector2 drag = (Vector2)Input.mousePosition - startPosition;
            if (drag.magnitude < minSwipeLength || OnSwipe == null)
                return;
            if (Mathf.Abs(drag.x) > Mathf.Abs(drag.y))
                OnSwipe(drag.x > 0 ? SwipeControl.SWIPE_DIRECTION.SD_RIGHT : SwipeControl.SWIPE_DIRECTION.SD_LEFT);
            else
                OnSwipe(drag.y > 0 ? SwipeControl.SWIPE_DIRECTION.SD_UP : SwipeControl.SWIPE_DIRECTION.SD_DOWN);
        }
    }
}
