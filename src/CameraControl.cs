using UnityEngine;
using DG.Tweening;

public class CameraControl : MonoBehaviour
{
    public static CameraControl instance;

    public float shakeDuration = 0.3f;
    //Strength of the shake in all axis.
    public Vector3 shakeStrength = new Vector3(0, 0.5f, 0);
    //Indicates how much it will shake. High value means more shake (10 recommended).
    public int shakeVibrate = 5;
    public float shakeRandomness;
    //Smoothly decrease the power of the shake until disappear (true as default).
    public bool shakeFadeOut = true;

    private Camera cam;

    private void Awake () {
        instance = this;
        cam = GetComponent<Camera>();
    }

    private void Start () {
        // Portrait centres the camera at (2, 2). Landscape moves it only when width over height is
        // below 1.5, otherwise it keeps its last position. z -10 keeps the camera in front of the
        // sprites.
        FindObjectOfType<DeviceOrientation>().AddOnOrienationChange((DeviceOrientation.Orientation orientation) => {
            if (orientation == DeviceOrientation.Orientation.Vertical) {
                transform.position = new Vector3(2f, 2f, -10);
            } else if (orientation == DeviceOrientation.Orientation.Horizontal) {
                if ((float)Screen.width / Screen.height < 1.5f) {
                    transform.position = new Vector3(3.4f, 2.3f, -10f);
                }
            }
        });
    }

    public void Shake () {
        cam.DOShakePosition(shakeDuration, shakeStrength, shakeVibrate, shakeRandomness, shakeFadeOut);
    }
}
