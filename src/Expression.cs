/*
 * Shows a name followed by a localized expression label, plays the matching sprite animation and
 * places the sprite 20 units past the text's width.
 */
using UnityEngine;

public class Expression : MonoBehaviour
{
	public PackedSprite expressSpr;

	public SpriteText nameText;

	private void Start()
	{
	}

	public void SetUp(string name, string expression)
	{
		this.expressSpr.PlayAnim(expression);
		this.nameText.Text = name + LanguageManager.Inst.GetText(expression);
		this.expressSpr.transform.localPosition = new Vector3(this.nameText.GetScreenWidth(this.nameText.Text) + 20f, -10f, 0.5f);
	}
}
