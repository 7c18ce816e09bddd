/*
 * Edits the player's alias. On opening, the panel copies the current alias into the field,
 * truncated to the length limit. It also saves the mask's existing tap handlers and replaces them
 * with its own dismiss, and closing restores them. The validator keeps only ASCII letters and
 * digits. Confirming applies the new name locally at once and posts it to the server, and a
 * failure or timeout reverts to the previous name. The isUpdating flag stops a second post while
 * one is pending.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ChangeNamePanel : BasePanel
{
    /// <summary>
    /// This limit is applied to the field on each bring-in and is shown in the hint text.
    /// </summary>
    private const int MAX_NAME_LENGTH = 16;

    public UITextField nameInput;
    public UIButton okButton;
    public UIButton clearButton;
    public SpriteText infoText;
    public SpriteText txt_hint;

    /// <summary>
    /// True from the moment the alias is posted until its success, failure or timeout callback
    /// runs.
    /// </summary>
    private bool isUpdating = false;
    private string nameBeforeChange;

    /// <summary>
    /// Holds the mask tap handlers that were registered before this panel opened. They are saved in
    /// OnBringIn and restored in OnDismiss.
    /// </summary>
    private Delegate[] delegates;

    // Use this for initialization
	private void Awake () 
    {
	    InitUIPanel();
	}

    private void Start()
    {
        EZGUIUtil.BindUIButtonScriptAndMethod(okButton, this, "OnOKBtnTap");
		EZGUIUtil.BindUIButtonScriptAndMethod(clearButton, this, "OnClearBtnTap");
        // The validator's returned string replaces the field text, so disallowed characters are
        // dropped as they are typed.
        nameInput.SetValidationDelegate(NameValidator);
        txt_hint.Text = "(Maximum of "+MAX_NAME_LENGTH+" characters,a~z,0~9.)";
    }

    private void OnClearBtnTap()
    {
        nameInput.Text = string.Empty;
    }

    private void OnOKBtnTap()
    {
        // With an empty name the panel stays open and shows a message.
        if (nameInput.Text.Length == 0)
        {
            infoText.Text = Color.red+"NAME IS EMPTY!";
            return;
        }

        // An unchanged name or a pending post skips the request, but the panel still closes below.
        if(!isUpdating&&nameInput.Text!=Player.Instance.UserAlias)
        {
            isUpdating=true;

            // Saved so that OnFailed and OnTimeout can restore it.
            nameBeforeChange = Player.Instance.UserAlias;
            string newAlias = nameInput.Text;
            Dictionary<string, string> _dic = new Dictionary<string, string>();
            _dic.Add("userAlias", newAlias);
            Player.Instance.PostPlayerData(_dic, OnSuccess, OnFailed, OnTimeout, false);

            // The local update happens before the server replies, so listeners of both broadcasts
            // see the new name immediately and may see it reverted later.
            UpdateName(newAlias);
        }

        OnDismiss();
    }

    private void UpdateName(string _name)
    {
        Player.Instance.UserAlias = _name;
        Messenger.Broadcast("PlayerChangeName");
        Messenger.Broadcast("TextChanged");
    }

    private string NameValidator(UITextField _field,string _text,ref int _num)
    {
        // Rebuilds the text from the allowed characters only, so "Ab_c 1!" becomes "Abc1".
        StringBuilder newText=new StringBuilder();
        for (int i = 0; i < _text.Length; i++)
        {
            if (IsValidChar(_text[i]))
            {
                newText.Append(_text[i]);
            }
        }
        return newText.ToString();
    }

    /// <summary>
    /// Accepts only ASCII letters of either case and ASCII digits. Spaces, punctuation and accented
    /// letters are rejected.
    /// </summary>
    private bool IsValidChar(char _char)
    {
        if (_char >= 'a' && _char <= 'z')
            return true;
        if (_char >= 'A' && _char <= 'Z')
            return true;
        if (_char >= '0' && _char <= '9')
            return true;
        return false;
    }

    private void OnTapClose()
    {
        OnDismiss();
    }

    public void OnBringIn(Vector3 _tarPoint)
    {
        transform.position = _tarPoint;
        // The mask sits 10 units behind the panel along z.
        GameController.Instance.ActiveMask(_tarPoint+Vector3.forward*10);

        // The existing handlers are saved and cleared so that a mask tap only dismisses this
        // panel.
        delegates = MaskUI.GetDelegates();
        MaskUI.ClearAction();
        MaskUI.OnMaskTap += OnDismiss;

        nameInput.maxLength = MAX_NAME_LENGTH;

        infoText.Text = Color.white + "INPUT YOUR NAME";
        // An alias longer than the limit is cut down. For example, a 20-character alias keeps its
        // first 16 characters.
        if (Player.Instance.UserAlias.Length>nameInput.maxLength)
        {
            nameInput.Text = Player.Instance.UserAlias.Substring(0, nameInput.maxLength);
        }
        else
        {
            nameInput.Text = Player.Instance.UserAlias;
        }
        
        ((UIPanelBase)panel).BringIn();
    }

    public override void OnDismiss()
    {
        MaskUI.OnMaskTap -= OnDismiss;
        // Puts back the handlers saved in OnBringIn.
        MaskUI.SetDelegates(delegates);

        ((UIPanelBase)panel).AddTempTransitionDelegate(TransitionDelegate);
        ((UIPanelBase)panel).Dismiss();
    }

    private void TransitionDelegate(UIPanelBase panel, EZTransition transition)
    {
        // Runs after the dismiss transition: the mask is hidden and the panel is moved to the
        // disappear position.
        GameController.Instance.DisactiveMask();
        transform.position = OutUIMgr.Instance.DisappearPosition;
    }

    private void OnSuccess(object result)
    {
        isUpdating = false;
    }

    private void OnFailed(object result)
    {
        isUpdating = false;
        // Reverts both the stored alias and the broadcasts to the name saved before the post.
        UpdateName(nameBeforeChange);
    }

    private void OnTimeout()
    {
        isUpdating = false;
        UpdateName(nameBeforeChange);
    }
}
