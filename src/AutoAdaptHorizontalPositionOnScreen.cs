/*
 * Moves the object's world x to the left or right screen edge seen by rendererCamera, minus
 * anchor, on the first Start call only. Later calls return early, and IsStarted reports whether
 * the move has happened.
 */
using UnityEngine;

public class AutoAdaptHorizontalPositionOnScreen : MonoBehaviour
{
    public enum HorizontalAlign{Left, Right}
    public Camera rendererCamera;
    public HorizontalAlign align;
    public float anchor;
    private bool isStarted = false;


    public void Start()
    {
        if(isStarted) return;
        var pos = transform.position;
        if (align == HorizontalAlign.Left)
        {
            // Screen point (0,0) is the left edge. Subtracting anchor means a positive anchor puts
            // the object left of the edge.
            pos.x = rendererCamera.ScreenToWorldPoint(Vector3.zero).x - anchor;
        }
        else
        {
            pos.x = rendererCamera.ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,0)).x - anchor;
        }
        transform.position = pos;
        isStarted = true;
    }

    public bool IsStarted
    {
        get { return isStarted; }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // After Start, position plus anchor lands back on the screen edge in x, so the sphere
        // marks the edge that was used.
        Gizmos.DrawSphere(transform.position + Vector3.right * anchor, 5);
    }
}
