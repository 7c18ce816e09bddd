/*
 * Static helpers for EZGUI buttons: one routes a button's tap to a named method on a script, the
 * other disables a button and forces it into its ACTIVE visual state.
 */
using UnityEngine;

public class EZGUIUtil
{
    public static void BindUIButtonScriptAndMethod(UIButton _button, MonoBehaviour _scriptToInvoke, string _method)
    {

        _button.scriptWithMethodToInvoke = _scriptToInvoke;
        _button.methodToInvoke = _method;
    }

    public static void SetBtnInActiveState(UIButton _btn)
    {
        _btn.controlIsEnabled = false;
        _btn.SetState((int) UIButton.CONTROL_STATE.ACTIVE);
    }
}
