/*
 * Holds serialized OK, close and message references on a BasePanel and adds no behaviour of its
 * own.
 */
using UnityEngine;

public class ConfirmDialog : BasePanel
{
    [SerializeField]
    private UIButton btn_ok;
    [SerializeField]
    private UIButton btn_close;
    [SerializeField]
    private SpriteText text_message;
}
