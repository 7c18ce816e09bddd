/*
 * Dims a radio button to falseColor until it is selected, then shows it in trueColor. It updates
 * on each value change and unregisters on destroy.
 */
using UnityEngine;

public class UIRadioButtonTransparent : MonoBehaviour {

    private UIRadioBtn btn;
    public Color trueColor = new Color(1f, 1f, 1f, 1f);
    public Color falseColor = new Color(1f, 1f, 1f, .5f);

    void Awake()
    {
        btn = GetComponent<UIRadioBtn>();
        if (btn != null)
        {
            btn.SetColor(falseColor);
            btn.AddValueChangedDelegate(ValueChangeDelegate);
        }
    }

    void ValueChangeDelegate(IUIObject obj)
    {
        if (!btn.Value)
        {
            btn.SetColor(falseColor);
            if (btn.spriteText != null)
            {
                // Only alpha is copied to the label, so with the defaults it moves between full
                // and half opacity.
                btn.spriteText.color.a = falseColor.a;
            }
        }
        else
        {
            btn.SetColor(trueColor);
            if (btn.spriteText != null)
            {
                btn.spriteText.color.a = trueColor.a ;
            }
        }
    }

    void OnDestroy()
    {
        if (btn != null)
        {
            btn.RemoveValueChangedDelegate(ValueChangeDelegate);
        }
    }
}
