using UnityEngine;

public class NumberIncreaseEffect : MonoBehaviour
{
    private SpriteText spriteText;

    private float sustainTime;
    private int fromValue;
    private int addValue;

    /// <summary>
    /// Callback run when the count reaches its end, stored by StartIncreaseDelay before the delayed
    /// start.
    /// </summary>
    System.Action increaseComplated;
    /// <summary>
    /// Change in units per second, so a count lasts sustainTime seconds whatever the frame rate.
    /// </summary>
    private float addStep;
    private bool isIncreasing = false;
    private float curValue;
    private float endValue;
    private float delay = 0;

    /// <summary>
    /// Resets state for a new run without starting it and shows the start value at once; from 10,
    /// add 50, sustain 2 gives addStep 25 and endValue 60.
    /// </summary>
    void InitAdd(SpriteText _spriteText, int _fromValue, int _addValue, float _sustainTime,float _delay)
    {
        this.spriteText = _spriteText;
        this.sustainTime = _sustainTime;
        this.fromValue = _fromValue;
        this.addValue = _addValue;
        this.isIncreasing = false;
        this.delay = _delay;
        if (sustainTime != 0)
        {
            this.addStep = this.addValue / sustainTime;
        }
        else
        {
            // With zero duration this large step passes endValue on the first frame, so the count
            // ends almost at once.
            this.addStep = 999999;
        }

        this.curValue = this.fromValue;
        this.endValue = curValue + _addValue;
        spriteText.Text = ((int)curValue).ToString();

    }

    void StartIncrease()
    {
        this.isIncreasing = true;
        // A zero change has nothing to count through, so it finishes here and the callback still
        // runs.
        if (this.addValue == 0)
        {
            this.isIncreasing = false;
            CompatedEffec();
        }

    }

    void StartIncreaseDelay(System.Action _increaseComplated)
    {
        this.increaseComplated = _increaseComplated;
        // Invoke finds the method by its name string after delay seconds, so renaming
        // StartIncrease breaks this call.
        Invoke("StartIncrease", delay);
    }

    void Update()
    {
        if (this.isIncreasing)
        {
            // The step scales with frame time: at 25 per second, a 0.02 second frame adds 0.5.
            this.curValue += addStep * Time.deltaTime;
            // The sign of the step decides which comparison ends the run.
            if (this.addStep > 0)
            {
                if (this.curValue >= this.endValue)
                {
                    this.isIncreasing = false;
                }
            }
            else if (this.addStep < 0)
            {
                if (this.curValue <= this.endValue)
                {
                    this.isIncreasing = false;
                }
            }

            if (!isIncreasing)
            {
                CompatedEffec();
                return;
            }

            // While counting, the shown value is truncated to an int and given a leading plus
            // sign.
            spriteText.Text = "+" + ((int)curValue).ToString();
        }
    }

    void CompatedEffec()
    {
        // Snaps to the exact end so any overshoot from the last frame is never shown.
        this.curValue = this.endValue;
        spriteText.Text = ((int)curValue).ToString();
        if (this.increaseComplated != null)
        {
            this.increaseComplated();
        }
        // A callback that starts another increase on the same text reuses this component.
        if (!IsInvoking("StartIncrease"))
        {
            // Removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    public static void IncreaseAddOnSpriteText(SpriteText _spriteText, int _fromValue, int _addValue, float _sustainTime, System.Action _increaseComplated, float _delay = 0)
    {
        // Reusing an existing component means a new call replaces any count already running on the
        // same text.
        NumberIncreaseEffect _effectEntity = _spriteText.gameObject.GetComponent<NumberIncreaseEffect>();
        if (_effectEntity == null)
        {
            _effectEntity = _spriteText.gameObject.AddComponent<NumberIncreaseEffect>();
        }

        _effectEntity.InitAdd(_spriteText, _fromValue, _addValue, _sustainTime, _delay);
        _effectEntity.StartIncreaseDelay(_increaseComplated);

    }

    public static void IncreaseToOnSpriteText(SpriteText _spriteText, int _fromValue, int _toValue, float _sustainTime, System.Action _increaseComplated, float _delay = 0)
    {
        NumberIncreaseEffect _effectEntity = _spriteText.gameObject.GetComponent<NumberIncreaseEffect>();
        if (_effectEntity == null)
        {
            _effectEntity = _spriteText.gameObject.AddComponent<NumberIncreaseEffect>();
        }

        // The target becomes a signed change, so going from 80 to 30 adds -50.
        _effectEntity.InitAdd(_spriteText, _fromValue, _toValue - _fromValue, _sustainTime, _delay);
        _effectEntity.StartIncreaseDelay(_increaseComplated);
    }
}
