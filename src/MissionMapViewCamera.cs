/*
 * Places this camera's viewport over the screen area marked by the two corner transforms, measured
 * against the world area the main camera shows.
 */
using UnityEngine;

public class MissionMapViewCamera : MonoBehaviour
{
    public Transform leftBottom;
    public Transform rightTop;
    public Camera mainCamera;
    private Camera cam;

    void Awake()
    {
        if (mainCamera == null) 
        {
            mainCamera = Camera.main;
        }

        cam = camera;

        Vector3 world_LeftBottom = mainCamera.ScreenToWorldPoint(Vector3.zero);
        Vector3 world_RightTop = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        float mainWorldWidth = world_RightTop.x - world_LeftBottom.x;
        float mainWorldHeigth = world_RightTop.y - world_LeftBottom.y;

         //calculate the rect of the camera in the screen

        Vector3 viewWorld_LeftBottom = leftBottom.position;
        Vector3 viewWorld_RightTop = rightTop.position;

        float viewPortX, viewPortY;

        float viewPortWidth = (viewWorld_RightTop.x - viewWorld_LeftBottom.x) / mainWorldWidth;
        float viewPortHeight = (viewWorld_RightTop.y - viewWorld_LeftBottom.y) / mainWorldHeigth;
 
        Vector3 viewLocalPos = leftBottom.localPosition;
        // The origin is taken from leftBottom's local position measured from the centre of the
        // main view. Example: width 20 and local x -5 give (10 - 5) / 20 = 0.25.
        viewPortX = (mainWorldWidth * 0.5f + viewLocalPos.x) / mainWorldWidth;
        viewPortY = (mainWorldHeigth * 0.5f + viewLocalPos.y) / mainWorldHeigth;

        cam.rect = new Rect(viewPortX, viewPortY, viewPortWidth, viewPortHeight);
    }
}
