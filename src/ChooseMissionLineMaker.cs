/*
 * Stretches the attached SimpleSprite to span `tiles` repeated cells: world width grows by 45 per
 * tile and pixel width by 32 per tile. It then re-runs Awake and Start so the sprite rebuilds.
 */
using UnityEngine;

public class ChooseMissionLineMaker : MonoBehaviour
{
	
	public int tiles = 0;
	
	float textureSourceWidth = 45.0f;
	float textureSourceHeight = 24.0f;
	
	int texureSourcePixelX = 32;
	int texureSourcePixelY = 32;
	
	public void ResetTiles ()
	{
		SimpleSprite thisSprite = gameObject.GetComponent<SimpleSprite> ();
		
		thisSprite.width = textureSourceWidth * (tiles);
		thisSprite.height = textureSourceHeight;
		
		thisSprite.SetPixelDimensions (texureSourcePixelX * (tiles), texureSourcePixelY);
		
		gameObject.SendMessage("Awake");
		
		thisSprite.Start();
	}
}
