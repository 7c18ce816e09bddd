/*
 * A singleton factory that spawns pooled projectiles and fire effects. The static constructor
 * reads the "BulletData" JSON resource into a map from attacker code to bullet type. SparkBullet
 * looks up that type and sends the shot to the small, big or middle builder. Each builder takes an
 * object from ObjectPoolManager and calls SetUp on its projectile component. Prefabs are loaded
 * lazily from one Resources folder and cached in prefabDic, which Awake creates, and InitPrefabs
 * pre-warms the pools one prefab per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletMgr2D : MonoBehaviour
{

    /// <summary>
    /// This map is static, so it is filled once for the whole program and shared by every manager
    /// instance.
    /// </summary>
    private static Dictionary<string, BulletType> bulletInfoDic = new Dictionary<string, BulletType>();

    static private BulletMgr2D _instance = null;
    static public BulletMgr2D instance
    {
        get
        {
            // Unity's overloaded truth test treats a destroyed component as false. The lookup
            // therefore first finds an existing manager in the scene and creates a new GameObject
            // only when none exists.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(BulletMgr2D)) as BulletMgr2D;
                if (!_instance)
                {
                    GameObject go = new GameObject("BulletMgr2D");
                    _instance = go.AddComponent<BulletMgr2D>();
                }
            }
            return _instance;
        }
    }

    Dictionary<string, GameObject> prefabDic;

    static BulletMgr2D()
    {
        string json = Util.GetRecourceText("BulletData");
        Hashtable bulletType = json.hashtableFromJson();

        foreach (DictionaryEntry de in bulletType)
        {
            string key = (string)de.Key;
            // Each JSON value is cast to string. A name not matched below falls back to
            // SmallStraight, and a repeated key keeps its last value.
            string value = (string)de.Value;

            BulletType t = BulletType.SmallStraight;
            switch (value)
            {
                case "SmallStraight":
                    t = BulletType.SmallStraight;
                    break;
                case "BigStraight":
                    t = BulletType.BigStraight;
                    break;
                case "BigCurve":
                    t = BulletType.BigCurve;
                    break;
                case "MiddleStraight":
                    t = BulletType.MiddleStraight;
                    break;
                case "MiddleCurve":
                    t = BulletType.MiddleCurve;
                    break;
                default:
                    t = BulletType.SmallStraight;
                    break;
            }

            bulletInfoDic[key] = t;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // GetBulletPrefabByName relies on this dictionary existing, so the builders can only run
        // once Awake has run.
        prefabDic = new Dictionary<string, GameObject>();
    }

    void OnDestroy()
    {
        prefabDic.Clear();
        prefabDic = null;
        // Clearing the static reference lets the next access to instance find or create a fresh
        // manager.
        _instance = null;
    }

    private static BulletType GetBulletType(string _unitCode)
    {
        BulletType bulletType = BulletType.SmallStraight;
        // A code with no entry is treated as SmallStraight and logs a warning on every lookup.
        if (!bulletInfoDic.TryGetValue(_unitCode, out bulletType))
        {
			bulletType = BulletType.SmallStraight;
            Debug.LogWarning(_unitCode + "  bullet type not config!");
        }

        return bulletType;
    }

    public void SparkBullet(Vector3 _starPoint, Vector3 _targetPoint, AttackerInfo2D _atkInfo, BasicUnit _targetUnit, int _idx)
    {
        BulletType bulletType = GetBulletType(_atkInfo.AttackerCode);

        // The Big and Middle types both drive a BigBullet2D component and differ only in which
        // prefab they spawn.
        switch (bulletType)
        {
            case BulletType.SmallStraight:
                MakeBullet(_starPoint, _targetPoint, _targetUnit, _atkInfo, _idx);
                break;
            case BulletType.BigStraight:
                MakeBigBullet(_starPoint, _targetPoint, _atkInfo, false);
                break;
            case BulletType.BigCurve:
                MakeBigBullet(_starPoint, _targetPoint, _atkInfo, true);
                break;
            case BulletType.MiddleStraight:
                MakeMiddleBullet(_starPoint, _targetPoint, _atkInfo, false);
                break;
            case BulletType.MiddleCurve:
                MakeMiddleBullet(_starPoint, _targetPoint, _atkInfo, true);
                break;
        }
    }

    private GameObject GetBulletPrefabByName(string bulletName)
    {
        GameObject bulletGO = null;
        // Whatever Resources.Load returns is cached, so each name is loaded at most once per
        // manager instance.
        if (!prefabDic.TryGetValue(bulletName, out bulletGO))
        {
            bulletGO = (GameObject)Resources.Load("Prefab/ExplosionEffect/RTT2D/" + bulletName);
            prefabDic.Add(bulletName, bulletGO);
        }
        return bulletGO;
    }

    public void MakeSuperBullet(Vector3 pos, Vector3 tar, AttackerInfo2D atkInfo)
    {
        
		GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("SuperBullet"), pos, Quaternion.identity);
        go.GetComponent<SuperBullet>().SetUp(tar, atkInfo);
        
    }

    public void MakeSuperBomb(Vector3 pos, Vector3 tar, AttackerInfo2D atkInfo)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("SuperBomb"), pos, Quaternion.identity);
        // SuperBomb, V2Rocket and LittleBomb reuse the SuperBullet component and pass their own
        // explosion type, while MakeSuperBullet uses the SetUp overload without one.
        go.GetComponent<SuperBullet>().SetUp(tar, atkInfo, ExplosionType.BZSUPERBOMB);
    }

    public void MakeV2Rocket(Vector3 pos, Vector3 tar, AttackerInfo2D atkInfo)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("V2Rocket"), pos, Quaternion.identity);
        go.GetComponent<SuperBullet>().SetUp(tar, atkInfo, ExplosionType.BZSUPERBOMB);
    }

    public void MakeLittleBomb(Vector3 pos, Vector3 tar, AttackerInfo2D atkInfo)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("LittleBomb"), pos, Quaternion.identity);
        go.GetComponent<SuperBullet>().SetUp(tar, atkInfo, ExplosionType.BZLITTLEBOMB);
    }

    public void MakeFlameDetector(Vector3 pos, Vector3 tar, AttackerInfo2D atkInfo)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("flameCantSee"), pos, Quaternion.identity);
        go.GetComponent<Flame2D>().SetUp(tar, atkInfo);
    }

    public ParticleSystem MakeFlame(Vector3 pos, float rot)
    {
        // rot is in radians and is converted to degrees around the z axis. The particle system is
        // returned so that the caller controls playback.
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("flame"), pos, Quaternion.AngleAxis(rot * 180 / 3.1415f, Vector3.forward));
        ParticleSystem par = go.GetComponent<ParticleSystem>();
        return par;
    }

    public ParticleSystem MakeOnFire(Vector3 pos, float rot)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("OnFire"), pos, Quaternion.AngleAxis(rot * 180 / 3.1415f, Vector3.forward));
        ParticleSystem par = go.GetComponent<ParticleSystem>();
        return par;
    }

    public void ThrowGrenade(Vector3 pos, Vector3 tar, AttackerInfo2D _atkInfo)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("Grenade"), pos, Quaternion.identity);
        go.GetComponent<Grenade>().SetUp(tar, _atkInfo, true);
    }

    private void MakeBullet(Vector3 pos, Vector3 tar, BasicUnit tarUnit, AttackerInfo2D atkInfo, int _idx)
    {
        GameObject go = ObjectPoolManager.createPooled(GetBulletPrefabByName("bullet"), pos, Quaternion.identity);
        // _idx is passed through so that Bullet2D shows a trail only for index 0.
        go.GetComponent<Bullet2D>().SetUp(tar, tarUnit, atkInfo, _idx);
    }

    private void MakeBigBullet(Vector3 pos, Vector3 tar, AttackerInfo2D _atkInfo, bool isCurve)
    {
        GameObject go = null;
        if(isCurve)
        {
            go = ObjectPoolManager.createPooled(GetBulletPrefabByName("bigBulletCurve"), pos, Quaternion.identity);
        }
        else{
            go = ObjectPoolManager.createPooled(GetBulletPrefabByName("bigBullet"), pos, Quaternion.identity);
        }
        

        go.GetComponent<BigBullet2D>().SetUp(tar, _atkInfo, isCurve);
    }

    private void MakeMiddleBullet(Vector3 pos, Vector3 tar, AttackerInfo2D _atkInfo, bool isCurve)
    {
        GameObject go = null;
        if(isCurve)
        {
            go = ObjectPoolManager.createPooled(GetBulletPrefabByName("middleBulletCurve"), pos, Quaternion.identity);
        }
        else{
            go = ObjectPoolManager.createPooled(GetBulletPrefabByName("middleBullet"), pos, Quaternion.identity);
        }


        go.GetComponent<BigBullet2D>().SetUp(tar, _atkInfo, isCurve);
    }

    public void InitPrefabs()
    {
        StartCoroutine(_InitPrefabs());
    }

    private IEnumerator _InitPrefabs()
    {
        // A yield before each prefab spreads the loading and pool warm-up over separate frames.
        // The plain bullet gets the largest pool at 15, and SuperBullet gets 10.
        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("SuperBullet"), 10);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("SuperBomb"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("V2Rocket"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("LittleBomb"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("flameCantSee"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("flame"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("OnFire"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("Grenade"), 3);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("bullet"), 15);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("bigBulletCurve"), 5);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("bigBullet"), 5);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("middleBulletCurve"), 5);

        yield return null;

        ObjectPoolManager.InitPrefabs(GetBulletPrefabByName("middleBullet"), 5);

        yield return null;
    }
}
