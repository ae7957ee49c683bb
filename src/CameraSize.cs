/*
 * Switches the main camera's orthographic size between two inspector values whenever
 * DeviceOrientation reports a portrait or landscape change.
 */
using UnityEngine;

public class CameraSize : MonoBehaviour {
    public static CameraSize instance;

    [SerializeField] private float horizontalCamSize;
    [SerializeField] private float verticalCamSize;

    private void Awake () {
        instance = this;
        // Registered in Awake, before DeviceOrientation's first Update reports the starting
        // orientation.
        FindObjectOfType<DeviceOrientation>().AddOnOrienationChange((DeviceOrientation.Orientation orientation) => {
            if (orientation == DeviceOrientation.Orientation.Vertical) {
                Camera.main.orthographicSize = verticalCamSize;
            } else if (orientation == DeviceOrientation.Orientation.Horizontal) {
                Camera.main.orthographicSize = horizontalCamSize;
            }
        });
    }
}
