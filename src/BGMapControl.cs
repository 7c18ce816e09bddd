using UnityEngine;

/// <summary>
/// Sits on the main camera and drags the far background (the sky) along as the camera pans, at
/// followRate of the camera's movement, so the sky seems farther away than the ground.
/// EnvironmentBuilder hands over the sky sprite once the environment is built.
/// </summary>
public class BGMapControl : MonoBehaviour
{
    public SimpleSprite _bgSprite;

    /// <summary>
    /// 0 leaves the sky in place like the ground, 1 keeps it fixed on screen.
    /// </summary>
    public float followRate = 0.7f;

    private SimpleSprite trackedSprite;
    private float camStartX;
    private float bgStartX;

    void LateUpdate()
    {
        if (_bgSprite == null)
        {
            return;
        }

        Transform bgTrans = _bgSprite.transform;
        // Start positions are taken again whenever a new sprite is handed over.
        if (trackedSprite != _bgSprite)
        {
            trackedSprite = _bgSprite;
            camStartX = transform.position.x;
            bgStartX = bgTrans.position.x;
        }

        Vector3 pos = bgTrans.position;
        pos.x = bgStartX + (transform.position.x - camStartX) * followRate;
        bgTrans.position = pos;
    }
}
