/*
 * Spawns pooled explosion, smoke and hole effects whose prefabs are loaded by enum name from one
 * resource folder and cached per type. The MakeExpEffect overloads chain down to one method that
 * plays the sprite's first animation and returns it to the pool when that animation completes,
 * adding a scaled hole effect for some types. InitPrefabs warms the pool one frame at a time, and
 * a single drag icon is created lazily and then toggled on and off.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class ExplosionManager : MonoBehaviour
{
	/// <summary>
	/// Prefab cache keyed by effect type; built in Awake, which AddComponent runs at once when the
	/// singleton creates the object.
	/// </summary>
	private Dictionary<ExplosionType, GameObject> prefabDic2D;
	private string prefabPath2D = "Prefab/ExplosionEffect/RTT2D/";
	
	private Transform dragIcon;
	
	#region singleton
    private static ExplosionManager _instance = null;

    public static ExplosionManager instance
    {
		get
		{
			if (! _instance)
			{
				_instance = FindObjectOfType(typeof(ExplosionManager)) as ExplosionManager;
				if (! _instance)
				{
					GameObject go = new GameObject("ExplosionManager");
					_instance = go.AddComponent<ExplosionManager>();
				}
			}
			return _instance;
        }
    }
	#endregion
	
	void Awake()
	{
		prefabDic2D = new Dictionary<ExplosionType, GameObject>();
	}

    void OnDestroy()
    {
        prefabDic2D.Clear();
        prefabDic2D = null;
        dragIcon = null;
        _instance = null;
    }

    private GameObject GetExplosionPrefab(ExplosionType _type)
    {
        GameObject go = null;
        // The loaded result is stored even when the load returns null, so each type is looked up
        // from Resources at most once.
        if (!prefabDic2D.TryGetValue(_type, out go))
        {
            string name = _type.ToString();
            string strPath = prefabPath2D + name;
            go = Resources.Load(strPath) as GameObject;
            prefabDic2D.Add(_type, go);
        }
        return go;
    }

	/// <summary>
	/// 生成标记烟雾
	/// </summary>
	/// <param name="_point"></param>
	public void MakeMarkSmoke(Vector3 _point)
	{
		GameObject smokeObj = ObjectPoolManager.createPooled(
            GetExplosionPrefab(ExplosionType.MARKSMOKE),
             _point, Quaternion.identity);

        // SelfDestroyObj handles its own lifetime once initialised.
        smokeObj.GetComponent<SelfDestroyObj>().Init();

       
	 }

    public PackedSprite MakeExpEffect(ExplosionType _type, Vector3 _point, Quaternion _rot)
    {
        // Default hole size 100x40 becomes 210x84 after the 2.1 scale below.
        return MakeExpEffect(_type, _point, _rot, 100, 40);
    }

    public PackedSprite MakeExpEffect(ExplosionType _type, Vector3 _point, Quaternion _rot, float wh, float hh)
    {
        return MakeExpEffect(_type, _point, _rot, wh, hh, 0, 0);
    }

    public PackedSprite MakeExpEffect(ExplosionType _type, Vector3 _point, Quaternion _rot, float wh, float hh, float w, float h)
    {
        GameObject go = ObjectPoolManager.createPooled(GetExplosionPrefab(_type), _point, _rot);

        PackedSprite sprite = go.GetComponent<PackedSprite>();
        sprite.SetAnimCompleteDelegate(AnimCompleteDelegate);
        sprite.PlayAnim(0);

        // A zero w keeps the prefab's own size; h is only read when w is not zero.
        if(w != 0)
         sprite.SetSize(w * 2.1f, h * 2.1f);

        if (NeedHole(_type))
        {
            GameObject holeObj = ObjectPoolManager.createPooled(GetExplosionPrefab(ExplosionType.HOLE), _point, _rot);
            holeObj.GetComponent<HoleScript>().Init(wh * 2.1f, hh * 2.1f);
        }
        return sprite;
    }

    /// <summary>
    /// Decided purely by the enum's integer value: members below 9 get a hole.
    /// </summary>
    bool NeedHole(ExplosionType ep)
    {
        return (int)ep < 9;
    }

    public void MakeOverExp(Vector3 _point)
    {
        MakeExpEffect(ExplosionType.BZLITTLEBOMB, _point, Quaternion.identity, 150, 60);
    }

    /// <summary>
    /// Registered on every pooled sprite so a finished animation hands the object back to the pool.
    /// </summary>
    void AnimCompleteDelegate(SpriteBase sprt)
    {
        ObjectPoolManager.destroyPooled(sprt.gameObject);
    }
    
    public Transform GetDragIcon()
    {
        // Instantiated directly rather than pooled, and kept for reuse; recycling only deactivates
        // it.
        if (dragIcon == null)
        {
            GameObject iconPrefab = Resources.Load("Prefab/Effect/Smoke") as GameObject;
            GameObject icon = GameObject.Instantiate(iconPrefab) as GameObject;
            dragIcon = icon.transform;
        }
        dragIcon.gameObject.SetActive(true);

        return dragIcon;

    }

    public void RecycleDragIcon()
    {
        if (dragIcon != null)
        {
            dragIcon.gameObject.SetActive(false);
        }
    }

    public void InitPrefabs()
    {
        StartCoroutine(_InitPrefabs());
    }

    /// <summary>
    /// Yielding between each preload spreads the instantiation of five copies per type over
    /// successive frames.
    /// </summary>
    IEnumerator _InitPrefabs()
    {
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BLOOD), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BZB), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BZD), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BZLITTLEBOMB), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BZSUPERBOMB), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.BZSUPERGUN), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.GUNFIRE), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.HOLE), 5);
        yield return null;
        ObjectPoolManager.InitPrefabs(GetExplosionPrefab(ExplosionType.MARKSMOKE), 5);
        yield return null;
    }
}
