/*
 * Hides the button, its sprite and its background when the scene starts.
 */
using UnityEngine;

public class ExpressBtn : MonoBehaviour
{
	public UIButton btn;

	public PackedSprite spr;

	public PackedSprite bg;

	private void Start()
	{
		this.btn.Hide(true);
		this.spr.Hide(true);
		this.bg.Hide(true);
	}
}
