using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pooled shot from aircraft and rockets: fighter rounds, bombs and V2 rockets. It flies straight
/// to a fixed point, then damages enemies around that point and shows the explosion it was given.
/// </summary>
public class SuperBullet : MonoBehaviour
{

    public float speed = 1200;
    public UnityEngine.ParticleSystem par;

    private Vector3 tarPos;
    private Vector3 dir; //direction

    AttackerInfo2D atkInfo;
    ExplosionType explosionType;
    bool hitted;
    bool isPlayer;

    float hitTime;
    List<BasicUnit> heartList = new List<BasicUnit>();

    void OnDestroy()
    {
        atkInfo = null;
    }

    /// <summary>
    /// Fighter rounds: the small gun explosion.
    /// </summary>
    public void SetUp(Vector3 pos, AttackerInfo2D _atkInfo)
    {
        SetUp(pos, _atkInfo, ExplosionType.BZSUPERGUN);
    }

    public void SetUp(Vector3 pos, AttackerInfo2D _atkInfo, ExplosionType _explosionType)
    {
        tarPos = pos;
        atkInfo = _atkInfo;
        explosionType = _explosionType;
        isPlayer = atkInfo.IsA();
        hitted = false;

        Vector3 tmpPos = this.transform.position;
        dir = tarPos - tmpPos;
        // Depth is ignored, so the shot flies in the x-y plane only.
        dir.z = 0;
        float dis = dir.magnitude;
        dir.Normalize();

        // Atan2 gives radians, which are turned into degrees about z so the sprite faces dir.
        float radius = Mathf.Atan2(dir.y, dir.x);
        this.transform.rotation = Quaternion.AngleAxis(radius * 180 / 3.1415f, Vector3.forward);

        hitTime = dis / speed;

        if (par != null)
        {
            par.Clear();
            par.Play();
        }

        // The shot returns to the pool after 3 s whether or not it has hit.
        Invoke("SelfDestroy", 3.0f);
    }

    /// <summary>
    /// Full damage within the attacker's hit range of the aim point; only x and y distance count.
    /// </summary>
    void ProcHitted()
    {
        // A player's shot only checks list B, any other shot only list A.
        List<BasicUnit> units = isPlayer ? UnitManager2D.Instance.UnitListB : UnitManager2D.Instance.UnitListA;

        heartList.Clear();
        float range = atkInfo.GetSqrHitRange();

        Vector3 tmpVec3;
        int count = units.Count;
        for (int i = 0; i < count; ++i)
        {
            BasicUnit unit = units[i];
            if (unit == null)
            {
                continue;
            }

            tmpVec3 = unit.transform.position - tarPos;
            tmpVec3.z = 0;
            if (tmpVec3.sqrMagnitude < range)
            {
                heartList.Add(unit);
            }
        }

        // Hits are dealt after the scan, since a kill can change the unit list.
        foreach (BasicUnit bu in heartList)
        {
            if (bu != null)
            {
                bu.BeAttack(atkInfo);
            }
        }
    }

    void SelfDestroy()
    {
        CancelInvoke("SelfDestroy");
        if (par != null)
        {
            par.Stop();
            par.Clear();
        }
        ObjectPoolManager.destroyPooled(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (hitted)
        {
            return;
        }

        hitTime -= Time.deltaTime;
        if (hitTime > 0)
        {
            transform.Translate(dir * speed * Time.deltaTime, Space.World);
        }
        else
        {
            Hit();
        }
    }

    void Hit()
    {
        // Set first so Update stops moving the shot and Hit runs once per SetUp.
        hitted = true;
        transform.position = tarPos;
        ProcHitted();

        if (explosionType == ExplosionType.BZSUPERGUN)
        {
            ExplosionManager.instance.MakeExpEffect(explosionType, tarPos, Quaternion.identity, 30, 12);
        }
        else
        {
            UnitsAudioHelper.PlayClip(atkInfo.AttackerCode, tarPos, SoundType.bomb);
            ExplosionManager.instance.MakeExpEffect(explosionType, tarPos, Quaternion.identity);

            if (InGameCameraControl.IsExsit && explosionType == ExplosionType.BZSUPERBOMB)
            {
                InGameCameraControl.Inst.ShakeCamera(5.0f, 0.25f);
            }
        }

        SelfDestroy();
    }
}
