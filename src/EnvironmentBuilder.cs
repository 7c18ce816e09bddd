/*
 * Rebuilds a battle scene's layout for the chosen environment when Build is called. Build runs
 * fixed steps in order. It gathers road pieces under a "Construction" root, clears the old camera
 * and environment backgrounds and resets the camera. It then loads the environment prefab and
 * finds that new object by name to place its sky and ground sprites, and sizes the ground and fog
 * to the tile count. Every step looks objects up by name with GameObject.Find, so the names in
 * environments and the prefab names must match.
 */
using UnityEngine;

public class EnvironmentBuilder : MonoBehaviour {
	public enum Environment {
		City ,
		Country ,
		Forest ,
		Mountain
	}
	public Environment environment;

	private const int ROAD_UP = 80;
	private const int ROAD_BUTTOM = -300;
	public const int GROUND_Z = 500;
	public const int SKY_Z = 499;
	public const int ICON_GAUZE_Z = 300;

	/// <summary>
	/// Number of ground widths laid side by side; it multiplies the ground sprite, fog sprite and
	/// fog-of-war widths.
	/// </summary>
	public int tiles = 1;
	
	private float groundTexureSourceWidth = 1136;
	private float groundTexureSourceHeight = 768;
	private int groundTexureSourcePixelX = 1024;
	private int groundTexureSourcePixelY = 1024;

	/// <summary>
	/// Used both to remove old backgrounds and to find the newly loaded one; the entries match the
	/// resource names chosen in BuildEnvironmentBackground.
	/// </summary>
	private string[] environments = {"Environment_City", "Environment_Country", "Environment_Forest", "Environment_Mountain"};

	public void Build ()
	{
		BuildConstruction ();
		DestroyManCarmaBG ();
		ResetMainCamera ();
		// Must run before BuildEnvironmentBackground, or the later Find calls could return an old
		// background instead of the new one; DestroyImmediate removes them at once so Find no
		// longer sees them.
		DestroyOldEnvironmentBackground();
		BuildEnvironmentBackground ();
		BindSkyBgToMainCamera ();
		BuildGroundTiles ();
		ResetRoadManager ();
		ResetFogSystem ();
	}
	
	private void BuildConstruction ()
	{
		GameObject construction = GameObject.Find("Construction");

		if (construction == null) {
			construction = new GameObject("Construction");
		}
		
		construction.transform.position = Vector3.zero;

		GameObject road =  GameObject.Find("BG/Road");
		if (road != null) {
			// Children are moved out before the road's parent, or the road itself, is destroyed,
			// so they survive under Construction.
			RemoveAllChildren(road.transform, construction.transform);
			if( road.transform.parent != null)
				DestroyImmediate(road.transform.parent.gameObject);
			else
				DestroyImmediate(road);
		}

		ResetEffectSpeedArea ();
	}

	private void ResetEffectSpeedArea ()
	{
		GameObject construction = GameObject.Find("Construction");
		// construction is not null here because BuildConstruction found or created it just before.
		EffectSpeedArea[] eff = construction.GetComponentsInChildren<EffectSpeedArea> ();
		foreach (var e in eff) {
			Vector3 p = e.transform.position;
			p.z = 0;
			e.transform.position =  p;
			Transform ironGauze = e.transform.Find("ps_ironGauze");
			if (ironGauze != null) {
				Vector3 ironPos = ironGauze.position;
				ironPos.z = 0;
				// The area is moved before the gauze because moving a parent drags its children.
				// Setting the gauze's world position afterwards leaves it at the area's x and y
				// with z 300 (ICON_GAUZE_Z), while the area sits at z 0.
				e.transform.position = ironPos;
				ironPos.z = ICON_GAUZE_Z;
				ironGauze.position = ironPos;
			}
		}
	}

	/// <summary>
	/// 删除曼卡拉 BG
	/// </summary>
	private void DestroyManCarmaBG ()
	{
		GameObject manCaraBG =  GameObject.Find("Main Camera/BG");
		if (manCaraBG != null) {
			DestroyImmediate(manCaraBG);
		}
	}

	private void ResetMainCamera ()
	{
		GameObject mmMainCameraObj =  GameObject.Find("Main Camera");
		if (mmMainCameraObj != null) {
			mmMainCameraObj.transform.position = new Vector3 (0, 0, -100);
			Camera mainCamera = mmMainCameraObj.GetComponent <Camera> ();
			// An orthographic size of 384 shows 768 units vertically, the same as
			// groundTexureSourceHeight.
			mainCamera.orthographicSize = 384f;
		}
	}

	private void DestroyOldEnvironmentBackground ()
	{
		foreach (var env in environments) {
			GameObject old =  GameObject.Find (env);
			if (old != null) {
				DestroyImmediate(old);
			}
		}

	}

	/// <summary>
	/// 加载新环境资源
	/// </summary>
	private void BuildEnvironmentBackground ()
	{
		string resPath = string.Empty ;

		GameObject environmentPrefab = null ;

		switch (environment) {
		case Environment.City : 
			resPath = "Environment_City" ;
			break ;
		case Environment.Country :
			resPath = "Environment_Country" ;
			break ;
		case Environment.Forest :
			resPath = "Environment_Forest" ;
			break ;
		case Environment.Mountain :
			resPath = "Environment_Mountain" ;
			break ;
		}
		environmentPrefab = Resources.Load ("Prefab/BattleEnvironment/" + resPath) as GameObject ;

		if (environmentPrefab != null) {
			GameObject ins = Instantiate (environmentPrefab, Vector3.zero, Quaternion.identity) as GameObject ;
			// Renaming drops the "(Clone)" suffix that Unity adds, so the Find calls in
			// BindSkyBgToMainCamera and BuildGroundTiles find the instance by its name in
			// environments.
			ins.name = environmentPrefab.name ;
		} else {
			Debug.LogError ("BuildEnvironmentBackground  Failed");
		}
	}

	/// <summary>
	/// 绑定背景到相机
	/// </summary>
	private void BindSkyBgToMainCamera ()
	{
		GameObject environment = null ;
		// Takes the first object found by name; after the earlier destroy step this is the
		// instance just created.
		foreach (var env in environments) {
			environment = GameObject.Find (env) ;
			if (environment != null) {
				break ;
			}
		}
		if (environment != null) {
			GameObject mainCameraObj =  GameObject.Find("Main Camera");
			Transform skyBG = environment.transform.FindChild ("Sky_BG");
			Vector3 pos = skyBG.transform.position ;
			// The sky goes to z 500 and the ground to 499 in BuildGroundTiles, so the ground lies
			// one unit nearer the camera at z -100.
			pos.z = GROUND_Z ;
			skyBG.transform.position = pos ;
			BGMapControl bgMapControl = mainCameraObj.GetComponent <BGMapControl> ();
			if (bgMapControl != null) {
				SimpleSprite sky = skyBG.GetComponent <SimpleSprite> ();
				bgMapControl._bgSprite = sky;
			}
		}

	}

	private void BuildGroundTiles ()
	{
		GameObject environment = null ;
		foreach (var env in environments) {
			environment = GameObject.Find (env) ;
			if (environment != null) {
				break ;
			}
		}
		if (environment != null) {
			Transform groundBG = environment.transform.FindChild("Ground_BG");
			if (groundBG != null) {
				Vector3 pos = groundBG.transform.position ;
				pos.z = SKY_Z;
				groundBG.transform.position = pos ;
				SimpleSprite ground = groundBG.GetComponent <SimpleSprite> ();
				// Example with tiles 3: the sprite becomes 3408 by 768 units with 3072 by 1024
				// pixel dimensions; the height is not tiled.
				ground.width = groundTexureSourceWidth * tiles;
				ground.height = groundTexureSourceHeight;
				ground.SetPixelDimensions (groundTexureSourcePixelX * tiles, groundTexureSourcePixelY);
				
				// Awake and Start are run again after the sizes change; SendMessage reaches Awake
				// whatever its access level.
				ground.SendMessage ("Awake");
				ground.Start ();
			}
		}
	}
	
	private void ResetRoadManager ()
	{
		GameObject roadManager =  GameObject.Find("RoadManager");
		if (roadManager != null) {
			roadManager.transform.position = Vector3.zero;
			Transform roadUp =  roadManager.transform.Find("RoadUp");
			Transform roadBottom = roadManager.transform.Find("RoadBottom");
			if (roadUp != null) {
				// Vector3.up * 80 puts RoadUp at (0, 80, 0) and RoadBottom at (0, -300, 0), so x
				// and z are reset as well.
				roadUp.position = Vector3.up * ROAD_UP;
			}
			if (roadBottom != null) {
				roadBottom.position = Vector3.up * ROAD_BUTTOM;
			}
		}
	}

	private void ResetFogSystem ()
	{
		GameObject fogSystem =  GameObject.Find("FogSystem");
		if (fogSystem != null) {
			fogSystem.transform.position = Vector3.zero;
			SimpleSprite fog = fogSystem.GetComponent<SimpleSprite>();
			fog.width = groundTexureSourceWidth * tiles;
			// The fog sprite is 20 units taller than the ground, while the fog-of-war area is 32
			// shorter. Example with tiles 2: the sprite is 2272 by 788 and the fog-of-war is 2272
			// by 736.
			fog.height = groundTexureSourceHeight + 20;
			
			fog.SendMessage ("Awake");
			fog.Start ();
			
			FOWSystem fow = fogSystem.GetComponent <FOWSystem> ();
			// The cast applies to groundTexureSourceWidth alone, before the multiplication by
			// tiles.
			fow.worldWitdh = (int)groundTexureSourceWidth * tiles;
			fow.worldHeight = (int) groundTexureSourceHeight - 32;
		}
	}

	private void RemoveAllChildren (Transform _form, Transform _to)
	{
		while (_form.childCount > 0) {
			// Reparenting removes child 0 from _form, so the next child moves to index 0 and the
			// loop ends when none remain.
			_form.GetChild(0).parent = _to;
		}
	}
}
