/*
 * Each late update maps two world anchors through the source camera into a normalized viewport
 * rect. It then sizes this camera's orthographic view in proportion to that rect's height.
 */
using UnityEngine;

/// <summary>
/// Sample script showing how easy it is to implement a UI Viewport.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1f;

    Camera mCam;

    void Start()
    {
        if (GameController.Instance.deviceModel == DeviceModel.Phone)
        {
            // This overrides the inspector value of fullSize once at start.
            fullSize = 320;
        }
        else
        {
            fullSize = 384;
        }
        mCam = camera;
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);
            // Screen y grows upward, so the bottom-right anchor supplies the rect's y origin.
            Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
                (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
            // Example: a rect half the screen tall on a phone gives 320 * 0.5 = 160.
            float size = fullSize * rect.height;
            if (rect != mCam.rect) mCam.rect = rect;
            if (mCam.orthographicSize != size) mCam.orthographicSize = size;
        }
    }
}
