using UnityEngine;

/// <summary>
/// Blinks a sprite while it works, e.g. the detection area of a middle born point while a finger
/// is over it. When not working the sprite is hidden.
/// </summary>
public class TwinkleSprite : MonoBehaviour
{
    /// <summary>
    /// Blinks per second.
    /// </summary>
    public float frequency = 2f;
    public float minAlpha = 0.2f;

    private SpriteRoot sprite;
    private bool isWorking = false;
    private float workTime;

    void Awake()
    {
        sprite = GetComponent<SpriteRoot>();
        if (sprite != null)
        {
            sprite.Hide(true);
        }
    }

    public void SetWork(bool work)
    {
        if (isWorking == work)
        {
            return;
        }

        isWorking = work;
        workTime = 0;
        if (sprite != null)
        {
            sprite.Hide(!work);
            sprite.SetColor(Color.white);
        }
    }

    void Update()
    {
        if (!isWorking || sprite == null)
        {
            return;
        }

        workTime += Time.deltaTime;
        // Alpha swings between minAlpha and 1, starting fully shown.
        float wave = (Mathf.Cos(workTime * frequency * 2 * Mathf.PI) + 1) * 0.5f;
        sprite.SetColor(new Color(1, 1, 1, Mathf.Lerp(minAlpha, 1f, wave)));
    }
}
