using UnityEngine;

/// <summary>
/// Pooled crater left under an explosion. It is sized to the blast, stays a while, then fades and
/// goes back to the pool.
/// </summary>
public class HoleScript : MonoBehaviour
{
    public float stayTime = 4f;
    public float fadeTime = 1f;

    private SpriteRoot sprite;
    private float timer;
    private bool working = false;

    void Awake()
    {
        sprite = GetComponent<SpriteRoot>();
    }

    public void Init(float width, float height)
    {
        if (sprite == null)
        {
            sprite = GetComponent<SpriteRoot>();
        }
        if (sprite != null)
        {
            sprite.SetSize(width, height);
            sprite.SetColor(Color.white);
        }

        timer = stayTime + fadeTime;
        working = true;
    }

    void Update()
    {
        if (!working)
        {
            return;
        }

        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            working = false;
            ObjectPoolManager.destroyPooled(this.gameObject);
        }
        else if (timer < fadeTime && sprite != null)
        {
            // Alpha runs from 1 to 0 over the last fadeTime seconds.
            sprite.SetColor(new Color(1, 1, 1, timer / fadeTime));
        }
    }
}
