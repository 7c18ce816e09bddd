/*
 * Pooled text popup that fades in, stays, fades out and returns itself to the pool, driven by a
 * small state machine in Update. Init resets position, text and alpha and restarts the cycle. The
 * stay timer is a coroutine that switches the state to FadeOut.
 */
using UnityEngine;
using System.Collections;

public class TextPop : MonoBehaviour
{
    private SpriteText text;
    Color apha0Color;
    Color color;
    float existTime;
    State state;

	void Awake()
	{
		text = gameObject.GetComponent<SpriteText>();
        apha0Color = text.color;
        state = State.Normal;
	}

    void Start()
    {
        // Zeroes the cached colour's alpha; an Init that runs before Start begins from the text's
        // original alpha instead.
        apha0Color.a = 0;
    }

    public void Init(string _textContent, float _existTime = 1)
    {
        if (!(gameObject.activeSelf))
        {
            gameObject.SetActive(true);
        }

        existTime = _existTime;

        // Cancels any pending stay timer from an earlier use, so a reused popup cannot jump to
        // fade-out early.
        StopAllCoroutines();
        state = State.FadeIn;
        // Places the popup at (0, -175, 1) in world space.
        transform.position = Vector3.forward - Vector3.up * 175;
        text.Text = _textContent;
        color = apha0Color;
        text.SetColor(color);
    }

    public void Init(string _textContent, float _existTime, Color _color)
    {
        if (!(gameObject.activeSelf))
        {
            gameObject.SetActive(true);
        }

        existTime = _existTime;

        StopAllCoroutines();
        state = State.FadeIn;
        transform.position = Vector3.forward - Vector3.up * 185;
        text.Text = _textContent;
        // Keeps the caller's RGB but starts from the cached zero alpha.
        _color.a = apha0Color.a;
        color = _color;
        text.SetColor(_color);
    }

    void FadeInUpdate()
    {
        // At 5 per second, a fade from 0 to 1 takes about 0.2 s; alpha may pass 1 slightly before
        // the state changes.
        color.a += Time.deltaTime * 5;
        text.SetColor(color);
        if (color.a >= 1)
        {			
            state = State.Stay;
            StartCoroutine(_Stay(existTime));
        }
    }

    void FadeOutUpdate()
    {
        // At 2 per second, a fade from 1 takes about 0.5 s, so an Init with a 1 s stay shows the
        // text for roughly 1.7 s in all.
        color.a -= Time.deltaTime * 2;
        text.SetColor(color);
        if (color.a <= 0)
        {
            state = State.Normal;
            // State returns to Normal before pooling, so the object is idle when it is reused.
            ObjectPoolManager.destroyPooled(gameObject);
        }
    }

    IEnumerator _Stay(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        state = State.FadeOut;
    }

    void Update()
    {
        if (state == State.FadeIn) FadeInUpdate();
        else if (state == State.FadeOut) FadeOutUpdate();
    }

    enum State
    {
        Normal,
        FadeIn,
        Stay,
        FadeOut
    }
}
