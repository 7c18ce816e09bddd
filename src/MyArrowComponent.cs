using UnityEngine;

/// <summary>
/// Lays an arrow sprite from an ArrowData's start point to its end point: the arrow is placed at
/// the start, turned toward the end in the plane of the given axis and stretched to the length.
/// </summary>
public class MyArrowComponent : MonoBehaviour
{
    /// <summary>
    /// Thickness of the drawn arrow.
    /// </summary>
    public float arrowWidth = 30f;

    private SpriteRoot sprite;

    void Awake()
    {
        sprite = GetComponent<SpriteRoot>();
    }

    public void DrawUIArrow(ArrowData data, FaceAxis axis)
    {
        Vector3 direc = data.Direc;
        float length;

        transform.position = data.startPoint;
        if (axis == FaceAxis.XY)
        {
            direc.z = 0;
            length = direc.magnitude;
            // Atan2 gives radians, turned into degrees about z.
            float angle = Mathf.Atan2(direc.y, direc.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        else
        {
            direc.y = 0;
            length = direc.magnitude;
            // Lying flat on the ground: face up, then turn about y toward the end point.
            float angle = -Mathf.Atan2(direc.z, direc.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.up) * Quaternion.AngleAxis(90, Vector3.right);
        }

        if (sprite == null)
        {
            sprite = GetComponent<SpriteRoot>();
        }
        if (sprite != null)
        {
            sprite.SetSize(length, arrowWidth);
        }
        // The sprite is centred on its pivot, so it is moved half its length along the arrow.
        transform.position = data.startPoint + transform.rotation * new Vector3(length * 0.5f, 0, 0);
    }
}
