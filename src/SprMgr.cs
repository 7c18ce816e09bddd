/*
 * Lazily created singleton that loads prefabs from Resources under Prefab/Others, caches them by
 * name, and spawns or returns their instances through ObjectPoolManager. Reset empties the cache
 * so later requests load again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SprMgr {
	Dictionary<string, GameObject> sprDic;

	private SprMgr()
	{
        Reset();
	}
	static SprMgr _instance = null;
    public static SprMgr instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SprMgr();
			}
			return _instance;
		}
	}
    public void Reset()
    {
        if ( sprDic != null)
        {
            sprDic.Clear();
        }
        else
        {
            sprDic = new Dictionary<string, GameObject>();
        }
    }
    GameObject GetSprPrefabByName(string sprName)
	{
		GameObject prefab = null;
		// A name is loaded at most once until Reset; a failed load stores null under that name as
		// well.
		if (!sprDic.TryGetValue(sprName, out prefab))
		{ 
			prefab = Resources.Load("Prefab/Others/"+sprName) as GameObject;
			sprDic.Add(sprName, prefab);
		}
		return prefab;
	}
	public PackedSprite MakeLevelSpr(Vector3 pos)
	{
		GameObject instancedPlayerObject = ObjectPoolManager.createPooled(GetSprPrefabByName("levelSpr"), pos, Quaternion.identity);
        return instancedPlayerObject.GetComponent<PackedSprite>();
	}
    public AffectMgr MakeAffectMgr(Vector3 pos)
    {
        GameObject instancedPlayerObject = ObjectPoolManager.createPooled(GetSprPrefabByName("AffectSprs"), pos, Quaternion.identity);
        return instancedPlayerObject.GetComponent<AffectMgr>();
    }
    //回收(destroy)
    public void RecycleLevelSpr(PackedSprite _spr)
    {
        // Null sprites are ignored, so a recycle call on an already missing sprite does nothing.
        if (_spr != null && _spr.gameObject != null)
        {
            ObjectPoolManager.destroyPooled(_spr.gameObject);            
        }
    }
}
