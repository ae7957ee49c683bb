/*
 * Polls the screen size every frame and notifies registered listeners only when the layout flips
 * between portrait and landscape.
 */
using UnityEngine;
using System;

public class DeviceOrientation : MonoBehaviour
{
    public enum Orientation { None, Horizontal, Vertical}
    /// <summary>
    /// Starts at None, so the first Update always sends a notification.
    /// </summary>
    private Orientation orientation;

    private Action<Orientation> OnOrientationChange;

    private void Update () {
        // A square screen counts as Horizontal.
        if (Screen.height > Screen.width) {
            if (orientation != Orientation.Vertical) {
                orientation = Orientation.Vertical;
                if (OnOrientationChange != null)
                    OnOrientationChange(orientation);
            }
        } else {
            if (orientation != Orientation.Horizontal) {
                orientation = Orientation.Horizontal;
                if (OnOrientationChange != null)
                    OnOrientationChange(orientation);
            }
        }
    }

    public void AddOnOrienationChange (Action<Orientation> _OnOrientationChange) { OnOrientationChange += _OnOrientationChange; }
}
