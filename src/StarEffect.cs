/*
 * Plays a star animation on a PackedSprite, after a 0.3-second delay. It stops the animation after
 * 2 seconds and restores the sprite's starting colour and its normal scale.
 */
using UnityEngine;
using System.Collections;

public class StarEffect : MonoBehaviour
{

    private PackedSprite    ps;
    private bool            isPlaying = false;
    private Color           oriColor;

    void Start()
    {
        ps = transform.GetComponent<PackedSprite>();
        oriColor = ps.color;
        // The alpha is forced to 1, so Stop always makes the star fully opaque.
        oriColor.a = 1f;
    }

    void Update()
    {
        // While the animation plays, the current Color is passed back through SetColor every
        // frame, so that animated colour changes show on the sprite.
        if (isPlaying)
            ps.SetColor( ps.Color);
    }


    public void Play()
    {
        StartCoroutine(Play_real());
    }

    IEnumerator Play_real()
    {
        yield return new WaitForSeconds(0.3f);
        isPlaying = true;
        animation.Play("starEffect");
        // This runs 2 seconds after the animation starts, about 2.3 seconds after Play is called.
        Invoke("Stop", 2f);
    }

    public void Stop()
    {
        isPlaying = false;
        animation.Stop();
        ps.SetColor(oriColor);
        // The scale is reset to one in case the animation is stopped in the middle of a scale
        // change.
        ps.transform.localScale = Vector3.one;
    }
}
