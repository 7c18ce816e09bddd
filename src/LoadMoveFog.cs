/*
 * Spawns the moveFogs prefab on Start and then widens the scene's Ground_BG sprite to ten ground
 * tiles, using the same size arithmetic as the ground step in EnvironmentBuilder.
 */
using UnityEngine;

public class LoadMoveFog: MonoBehaviour
{
	public GameObject moveFogs;
	
	private int groundTexureSourcePixelX = 1024 ;
	private int groundTexureSourcePixelY = 1024;
	
	private float groundTexureSourceWidth = 1136 ;
	private float groundTexureSourceHeight = 768;
	
	void Start ()
	{
		Instantiate (moveFogs);
		//加载背景瓦片
		SetBackGroundTiles (10);
	}
	
	private void SetBackGroundTiles (int tiles)
	{
		GameObject groundBG = GameObject.Find ("Ground_BG");
		Transform groundBGTransform = groundBG != null ? groundBG.transform : null;
		
		if (groundBGTransform != null) {
			SimpleSprite ground = groundBGTransform.GetComponent<SimpleSprite> ();
			// With tiles 10 the sprite becomes 11360 by 768 units and 10240 by 1024 pixels, and
			// then its Awake and Start are run again.
			ground.width = groundTexureSourceWidth * tiles;
			ground.height = groundTexureSourceHeight;
			ground.SetPixelDimensions (groundTexureSourcePixelX * tiles, groundTexureSourcePixelY);
			
			ground.SendMessage ("Awake");
			ground.Start ();
		}
	}
	
	void Update ()
	{
	}
}
