/*
 * Caches a camera and the world-space size of what it shows, with a lazily created static instance
 * for the battlefield. UpdateCamera must run before ScreenToWorldPoint or IsPointVisable, since
 * both use the stored camera. Clear drops the camera references but keeps the last measured sizes.
 */
using UnityEngine;

public class ScreenInformation
{
    float worldToScreenRatioX = 0f;
    public float WorldToScreenRatioX { get { return worldToScreenRatioX; } }

    float screenWidth = 0f;
    public float ScreenWidth { get { return screenWidth; } }
    float screenHeight = 0f;
    public float ScreenHeight { get { return screenHeight; } }

    float viewTopY = 0f;
    public float ViewTopY { get { return viewTopY; } }

    float viewBottomY = 0f;
    public float ViewBottomY { get { return viewBottomY; } }

    Camera camera = null;
    public Camera Camera { get { return camera; } }
    Transform camTrans = null;

    static ScreenInformation battlefieldScreen = null;
    public static ScreenInformation BattlefieldScreen
    {
        get
        {
            if (null == battlefieldScreen)
            {
                battlefieldScreen = new ScreenInformation();
            }
            return battlefieldScreen;
        }
    }

    public void UpdateCamera(Camera _camera)
    {
        camera = _camera;
        camTrans = camera.transform;
        // Maps the screen's bottom-left and top-right pixel corners to world space to measure the
        // visible area.
        Vector3 _leftBottom = camera.ScreenToWorldPoint(Vector3.zero);
        Vector3 _rightTop = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
        // World units per pixel on X; a world width of 1920 over 960 pixels gives 2.
        worldToScreenRatioX = (Mathf.Abs(_rightTop.x - _leftBottom.x)) / ((float)Screen.width);
        screenWidth = (Mathf.Abs(_rightTop.x - _leftBottom.x));
        screenHeight = Mathf.Abs(_rightTop.y - _leftBottom.y);

        // Top and bottom come from the corners' Y directly, so they are world heights.
        viewTopY = _rightTop.y;
        viewBottomY = _leftBottom.y;
    }

    public Vector3 ScreenToWorldPoint(Vector3 _screenPoint)
    {
        return camera.ScreenToWorldPoint(_screenPoint);
    }

    public bool IsPointVisable(Vector3 _worldPos)
    {
        // Only horizontal distance from the camera is checked, against half the visible width; Y
        // is ignored.
        if (Mathf.Abs(camTrans.position.x - _worldPos.x) > screenWidth * 0.5f)
        {
            return false;
        }
        return true;
    }

    public void Clear()
    {
        // After this, ScreenToWorldPoint and IsPointVisable need another UpdateCamera before use.
        camera = null;
        camTrans = null;
    }
}
