/*
 * Runs a two-step text prompt. OnInit sets the mode, focuses and clears the field, and shows the
 * prompt with its length limit. Confirming a valid name tweens the panel out and back and reopens
 * it for the slogan; confirming a valid slogan dismisses it. Invalid input shows a localized
 * message in the prompt text instead of advancing.
 */
using UnityEngine;

public class NameUI : MonoBehaviour {

    public Material nameUIMat;
    public SpriteText text_input;
    public UITextField text_field;
    public UIButton button_ok, button_cancel;
    /// <summary>
    /// Name fields accept up to 10 characters and slogans up to 30, and OK needs at least 4 for
    /// either.
    /// </summary>
    private byte CAMP_NAME_MAX_LENGTH = 10;
    private byte CAMP_SLOGAN_MAX_LENGTH = 30;
    private byte CAMP_INPUT_TEXT_MIN_LENGTH = 4;
    
    public enum INPUT_SITUATION { CAMP_NAME, CAMP_SLOGAN }
    private INPUT_SITUATION _situation;
    private int _campIndex;

    protected void Awake()
    {
    }

    void Start()
    {

    }

    void OnDestroy()
    {
    }

    // 每次开启UI时需要做的动作 包括重置输入框 和根据进来的情况 重置提示文本
    public void OnInit(INPUT_SITUATION situation, int campIndex)
    {
        _situation = situation;
        _campIndex = campIndex;
        UIManager.instance.FocusObject = text_field;
        text_field.Text = string.Empty;
        if (_situation == INPUT_SITUATION.CAMP_NAME)
        {
            text_field.maxLength = CAMP_NAME_MAX_LENGTH;
            // The INPUT_AT_MOST text is a format string whose placeholder receives the limit, such
            // as 10 for a name.
            text_input.Text = LanguageManager.Inst.GetText("INPUT_CAMP_NAME") + string.Format(LanguageManager.Inst.GetText("INPUT_AT_MOST"), CAMP_NAME_MAX_LENGTH);
        }
        else
        {
            text_field.maxLength = CAMP_SLOGAN_MAX_LENGTH;
            text_input.Text = LanguageManager.Inst.GetText("INPUT_CAMP_SLOGAN") + string.Format(LanguageManager.Inst.GetText("INPUT_AT_MOST"), CAMP_SLOGAN_MAX_LENGTH);
        }
    }

    public void OnBringIn()
    {
        transform.localPosition = Vector3.up * 600f;
        Go.to(transform, 0.3f, new TweenConfig().position(Vector3.zero, false));
    }

    public void OnDismiss()
    {
        OutUIMgr.Instance.HideBanner(false);
        Go.to(transform, 0.3f, new TweenConfig().position(Vector3.up * 600f, false));
    }

    void OnTapOK()
    {
        if (_situation == INPUT_SITUATION.CAMP_NAME)
        {
            if (text_field.Text.Length < CAMP_INPUT_TEXT_MIN_LENGTH)
            {
                text_input.Text = LanguageManager.Inst.GetText("INPUT_TOO_SHORT");
            }
            else
            {
                string invalidChars = GetInvalidChars(text_field.Text);
                if (invalidChars != null)
                {
                    text_input.Text = string.Format(LanguageManager.Inst.GetText("INVALID_CHAR"), invalidChars);
                }
                else
                {
                    // The field is cleared and re-initialised in slogan mode right after DoSwitch
                    // starts its tween, keeping the same camp index.
                    DoSwitch();
                    text_field.Text = string.Empty;
                    OnInit(INPUT_SITUATION.CAMP_SLOGAN, _campIndex);
                }
            }
        }
        else
        {
            if (text_field.Text.Length < CAMP_INPUT_TEXT_MIN_LENGTH)
            {
                text_input.Text = LanguageManager.Inst.GetText("INPUT_TOO_SHORT");
            }
            else
            {
                string invalidChars = GetInvalidChars(text_field.Text);
                if (invalidChars != null)
                {
                    text_input.Text = string.Format(LanguageManager.Inst.GetText("INVALID_CHAR"), invalidChars);
                }
                else
                {
                    OnDismiss();
                }
            }
        }
    }

    void OnTapCancel()
    {
        // Unlike OK, cancel skips the minimum-length check, so an empty field passes and still
        // advances or dismisses.
        if (_situation == INPUT_SITUATION.CAMP_NAME)
        {
            string invalidChars = GetInvalidChars(text_field.Text);
            if (invalidChars != null)
            {
                text_input.Text = string.Format(LanguageManager.Inst.GetText("INVALID_CHAR"), invalidChars);
            }
            else
            {
                DoSwitch();
                text_field.Text = string.Empty;
                OnInit(INPUT_SITUATION.CAMP_SLOGAN, _campIndex);
            }
        }
        else
        {
            string invalidChars = GetInvalidChars(text_field.Text);
            if (invalidChars != null)
            {
                text_input.Text = string.Format(LanguageManager.Inst.GetText("INVALID_CHAR"), invalidChars);
            }
            else
            {
                OnDismiss();
            }
        }
    }

    string GetInvalidChars(string input)
    {
        // The first entry in this list's order that occurs anywhere in the input is returned, not
        // the first offending character; for "a.b<c" the result is "<".
        string[] list = { "'", "<", ">", "%", "\"\"", ",", ".", ">=", "=<", "-", "_", ";", "||", "[", "]", "&", "/", "-", "|" };
        for (int i = 0; i < list.Length; i++)
        {
            if (input.Contains(list[i]))
            {
                return list[i];
            }
        }
        return null;
    }

    

    void DoSwitch()
    {
        // Two ping-pong iterations move the panel up 600 units and then back to its resting
        // position.
        Go.to(transform, 0.3f, new TweenConfig().position(Vector3.up * 600f, false).setIterations(2, LoopType.PingPong));
    }
}
