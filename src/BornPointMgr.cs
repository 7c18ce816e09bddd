/*
 * Tracks where units of each side spawn: an original base point per battle site, a forward camp
 * point per site, per-side lists of captured middle points, and the list of all middle points in
 * the scene. Whenever a side's list gains or loses a point, CheckBornPoint moves that site's camp
 * point to its most forward member, so GetBornPointByCode and GetCreateNormalPoint pick up the new
 * front. Sides are passed as A or B and turned into Left or Right through BattleManager, so its
 * local site must be set before these lookups. DetectBornPoint and SearchCampToGrab scan the full
 * registered list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BornPointMgr : MonoBehaviour {
  public delegate void DetectedBornPointDelegate (MiddleBornPoint _mbp);

  /// <summary>
  /// Listeners receive the detected point, or null when nothing matches or detection ends.
  /// </summary>
  public static DetectedBornPointDelegate OnBornPointDetected = null;

  List<MiddleBornPoint> myBornPointList;
  List<MiddleBornPoint> enemyBornPointList;
  List<MiddleBornPoint> allBornPointList;

  static BornPointMgr _inst;

  Transform campBornPointLeft;
  Transform campBornPointRight;
  Transform oriBornPointLeft;
  Transform oriBornPointRight;

  public static bool Exsits {
    get { return _inst != null; }
  }

  public List<MiddleBornPoint> MyBornPointList {
    get { return myBornPointList; }
  }

  public List<MiddleBornPoint> AllBornPointList {
    get { return allBornPointList; }
  }

  /// <summary>
  /// Reuses a component already in the scene, else creates one; OnDestroy clears the reference, so
  /// Exsits turns false after teardown.
  /// </summary>
  public static BornPointMgr Instance {
    get {
      if (! _inst) {
        _inst = FindObjectOfType(typeof(BornPointMgr)) as BornPointMgr;

        if (! _inst) {
          GameObject obj = new GameObject("BornPointMgr");
          _inst = obj.AddComponent<BornPointMgr>();
        }
      }

      return _inst;
    }
  }

  void Awake() {
    myBornPointList = new List<MiddleBornPoint>();
    enemyBornPointList = new List<MiddleBornPoint>();
    allBornPointList = new List<MiddleBornPoint>();
  }

  void OnDestroy() {
    this.campBornPointLeft = null;
    this.campBornPointRight = null;
    this.oriBornPointLeft = null;
    this.oriBornPointRight = null;

    this.myBornPointList.Clear();
    this.enemyBornPointList.Clear();
    this.allBornPointList.Clear();

    this.myBornPointList = null;
    this.enemyBornPointList = null;
    this.allBornPointList = null;

    _inst = null;
  }

  public void ResetOriBornPoint(BattleSite _site, Transform _bornPoint) {
    if (_site == BattleSite.Left) {
      this.oriBornPointLeft = _bornPoint;
    } else {
      this.oriBornPointRight = _bornPoint;
    }
  }

  public void ResetCampBornPoint(BattleSite _site, Transform _bornPoint) {
    if (_site == BattleSite.Left) {
      this.campBornPointLeft = _bornPoint;
    } else {
      this.campBornPointRight = _bornPoint;
    }
  }

  public Transform GetOriBornPoint(BattleSite _site) {
    return _site == BattleSite.Left ? this.oriBornPointLeft : this.oriBornPointRight;
  }

  public Transform GetOriBornPoint(bool _isA) {
    return this.GetOriBornPoint(BattleManager.Inst.GetBattleSite(_isA));
  }

  /// <summary>
  /// Any unit code without "AE" or "GE" uses the side's original base point.
  /// </summary>
  public Transform GetBornPointByCode(bool _isA, string _unitCode) {
    Transform bornPoint = null;

    if (_unitCode.Contains("AE") || _unitCode.Contains("GE")) { //Creat Air_Elite or G_Elite units
      bornPoint = this.GetMiddleBornPoint(_isA);
    } else {
      bornPoint = this.GetOriBornPoint(_isA);
    }

    return bornPoint;
  }

  Transform GetMiddleBornPoint(BattleSite _site) {
    return _site==BattleSite.Left ? this.campBornPointLeft : this.campBornPointRight;
  }

  Transform GetMiddleBornPoint(bool _isA) {
    return this.GetMiddleBornPoint(BattleManager.Inst.GetBattleSite(_isA));
  }

  public void RegisterBornPoint(MiddleBornPoint mbp) {
    this.allBornPointList.Add(mbp);
  }

  public void RemoveBornPoint(MiddleBornPoint mbp) {
    this.allBornPointList.Remove(mbp);
  }

  /// <summary>
  /// Duplicates are ignored, and the camp point is recomputed only when the list actually changes.
  /// </summary>
  public void AddMiddleBornPoint(MiddleBornPoint mbp, bool _isA) {
    if (_isA) {
      if (! this.myBornPointList.Contains(mbp)) {
        this.myBornPointList.Add(mbp);
        this.CheckBornPoint(this.myBornPointList, BattleManager.Inst.GetBattleSite(_isA) == BattleSite.Left);
      }
    } else {
      if (! this.enemyBornPointList.Contains(mbp)) {
        this.enemyBornPointList.Add(mbp);
        this.CheckBornPoint(this.enemyBornPointList, BattleManager.Inst.GetBattleSite(_isA) == BattleSite.Left);
      }
    }
  }

  public void RemoveMiddleBornPoint(MiddleBornPoint mbp, bool _isA) {
    if (_isA) {
      if (this.myBornPointList.Contains(mbp)) {
        this.myBornPointList.Remove(mbp);
        this.CheckBornPoint(this.myBornPointList, BattleManager.Inst.GetBattleSite(_isA) == BattleSite.Left);
      }
    } else {
      if (this.enemyBornPointList.Contains(mbp)) {
        this.enemyBornPointList.Remove(mbp);
        this.CheckBornPoint(this.enemyBornPointList, BattleManager.Inst.GetBattleSite(_isA) == BattleSite.Left);
      }
    }
  }

  public int GetCampNum(bool _isA) {
    if (_isA) {
      return this.myBornPointList.Count;
    }

    return this.enemyBornPointList.Count;
  }

  /// <summary>
  /// Only points with Level 0 can be detected; the first hit in registration order wins, and null
  /// is sent when none matches.
  /// </summary>
  public void DetectBornPoint(Vector3 worldPoint) {
    MiddleBornPoint mbp = null;

    foreach (MiddleBornPoint curMbp in this.allBornPointList) {
      if (curMbp.Level == 0 && curMbp.IsInBornDetect(worldPoint)) {
        mbp = curMbp;
        break;
      }
    }

    if (OnBornPointDetected != null) {
      OnBornPointDetected(mbp);
    }
  }

  public void EndDetect() {
    if (OnBornPointDetected != null) {
      OnBornPointDetected(null);
    }
  }

  /// <summary>
  /// Returns a point the given side does not already hold: the player skips ISA points and the
  /// other side skips NOTA points, and null, building or ignored points are skipped too. Candidates
  /// must lie between the two x values; by default the first match in list order wins, with
  /// _isChooseNearest the one with the smallest squared distance to _startPoint. Null when nothing
  /// fits.
  /// </summary>
  public MiddleBornPoint SearchCampToGrab(bool _isPlayer, Vector3 _startPoint, Vector3 _endPoint, 
    List<MiddleBornPoint> _ignoreList = null, bool _isChooseNearest = false) {
    MiddleBornPoint target = null;
    float minSqurDis = float.MaxValue;

    for (int i = 0; i < this.allBornPointList.Count; ++i) {
      MiddleBornPoint mbp = this.allBornPointList[i];
      if (mbp == null || mbp.IsBuilding) {
        continue;
      }

      if (_ignoreList != null && _ignoreList.Contains(mbp)) {
        continue;
      }

      if (_isPlayer && mbp.CurrentState == MBPSTATE.ISA) {
        continue;
      }

      if (! _isPlayer && mbp.CurrentState == MBPSTATE.NOTA) {
        continue;
      }

      if (MyMathUtil.IsBetween(mbp.transform.position.x, _startPoint.x, _endPoint.x)) {
        if (_isChooseNearest) {
          float sqrDis = (mbp.transform.position - _startPoint).sqrMagnitude;
          if (sqrDis < minSqurDis) {
            minSqurDis = sqrDis;
            target = mbp;
          }
        } else {
          target = mbp;
          break;
        }
      }
    }

    return target;
  }

  /// <summary>
  /// Starts from the site's original base point and keeps the point furthest toward the enemy:
  /// largest x for Left, smallest x for Right. E.g. Left base at x 0 with camps at 300 and 500
  /// gives 500; an empty list resets the camp point to the base.
  /// </summary>
  void CheckBornPoint(List<MiddleBornPoint> list, bool isLeft) {
    Transform spMbp;
    if (isLeft) {
      spMbp = this.oriBornPointLeft;
      foreach (MiddleBornPoint mbp in list) {
        if (mbp.transform.position.x >= spMbp.position.x) {
          spMbp = mbp.transform;
        }
      }

      ResetCampBornPoint(BattleSite.Left, spMbp);
    } else {
      spMbp = this.oriBornPointRight;
      foreach (MiddleBornPoint mbp in list) {
        if (mbp.transform.position.x <= spMbp.position.x) {
          spMbp = mbp.transform;
        }
      }

      ResetCampBornPoint(BattleSite.Right, spMbp);
    }
  }

  /// <summary>
  /// Away from the base, the spawn x is pulled 180 units back toward the own side, e.g. a Left camp
  /// at x 500 gives 320. The y is always replaced by a random road height.
  /// </summary>
  public Vector3 GetCreateNormalPoint(bool _isA, bool _useBaseCampPoint, string _unitCode) {
    Vector3 createPos;
    Vector3 baseCampPos = Instance.GetOriBornPoint(_isA).position;
    BattleSite playerSite = BattleManager.Inst.GetBattleSite(_isA);

    if (_useBaseCampPoint) {
      createPos = baseCampPos;
    } else {
      Vector3 pos = Instance.GetBornPointByCode(_isA, _unitCode).position; // for 'Air_Elite' or 'G_Elite'

      if (pos != baseCampPos) {
        if (playerSite == BattleSite.Left) {
          pos.x -= 180f;
        } else {
          pos.x += 180f;
        }
      }

      createPos = pos;
    }

    createPos.y = RoadManager.GetRandomY();

    return createPos;
  }
}
