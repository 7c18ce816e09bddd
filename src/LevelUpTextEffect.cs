/*
 * Plays a short level-up animation on a SpriteText, after a 0.3-second delay. It stops the
 * animation after 2 seconds and restores the text's starting colour and its normal scale.
 */
using UnityEngine;
using System.Collections;

public class LevelUpTextEffect : MonoBehaviour {

    private SpriteText  spriteText; 
    private bool        isPlaying = false;
    private Color       oriColor;

    void Start()
    {
        spriteText = transform.GetComponent<SpriteText>();
        oriColor = spriteText.color;
        // The alpha is forced to 1, so Stop always makes the text fully opaque, even if it started
        // faded.
        oriColor.a = 1f;
    }

    void Update()
    {
        // While the animation plays, the current Color is passed back through SetColor every
        // frame, so that colour changes from the animation show on the text.
        if (isPlaying)
            spriteText.SetColor(spriteText.Color);
    }


    public void Play()
    {
        StartCoroutine(Play_real());
    }

    IEnumerator Play_real()
    {
        yield return new WaitForSeconds(0.3f);
        isPlaying = true;
        animation.Play("LevelUpTextEffect");
        // This runs 2 seconds after the animation starts, so the total time from Play is about 2.3
        // seconds.
        Invoke("Stop", 2f);
    }

    public void Stop()
    {
        isPlaying = false;
        animation.Stop();
        spriteText.SetColor(oriColor);
        // The scale is reset to one because the animation can stop partway through a scale change.
        spriteText.transform.localScale = Vector3.one;
    }
}
