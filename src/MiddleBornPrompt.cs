/*
 * Shows the middle point's prompt sprite and text, either flickering through the attached
 * animation, held fully opaque, or hidden.
 */
using UnityEngine;

public class MiddleBornPrompt : MonoBehaviour
{
	public PackedSprite ps;
	public SpriteText text;
	
	bool isStatic = false;
	bool isHide = false;

	void Start ()
	{
	
	}
	void Update ()
	{
		// While flickering and shown, each frame passes the current Color values back through
		// SetColor on both parts.
		if( !isStatic && !isHide )
		{
			ps.SetColor( ps.Color );
			text.SetColor( text.Color );
		}
	}
	
	public void Hide( bool val )
	{
		isHide = val;
		
		ps.Hide( val );
		text.Hide( val );
	}
	
	public void Static(){
		// Stops the animation and forces alpha to 1 on sprite and text.
		isStatic = true;
		this.animation.Stop();
		
		Color tmpColor = ps.color;
		tmpColor.a = 1f;
		ps.Color = tmpColor;
		tmpColor = text.Color;
		tmpColor.a = 1f;
		text.Color = tmpColor;
	}
	
	public void Flicker(){
		isStatic = false;
		this.animation.Play();
	}
}
