/*
 * Scene singleton holding the road's playable band. Awake places the up and bottom markers at
 * fixed local heights and caches their world Y in statics. The left and right X bounds are set
 * from outside through the static setters. Static helpers clamp or validate Y against the band.
 * GetLine pools PathPointLine objects, and each frame the shared path material's texture is
 * scrolled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour
{
    public Transform roadUp;
    public Transform roadBottom;

    /// <summary>
    /// All bounds are statics that hold 0 until an Awake or the setters run, and are read by static
    /// helpers such as ObstacleManager.FindValidPoint.
    /// </summary>
    static float roadUpY;
    public static float RoadUpY { get { return roadUpY; } }
    static float roadBottomY;
    public static float RoadBottomY { get { return roadBottomY; } }
    public static float RoadCenterY { get { return (roadUpY + roadBottomY) * 0.5f; } }
    static float leftBound;
    public static float LeftBound { get { return leftBound; } }             //左边边界的x轴坐标
    static float rightBound;
    public static float RightBound { get { return rightBound; } }           //右边边界的x轴坐标

    public static void SetLeftBound(float _leftBound)
    {
        leftBound = _leftBound;
    }

    public static void SetRightBound(float _rightBound)
    {
        rightBound = _rightBound;
    }

    static Material lineMaterial;
    static GameObject targetCircle;
    public static RoadManager _inst;
    public static RoadManager Inst
    {
        get
        {
            if (_inst == null)
            {
                // Uses any RoadManager in the scene; otherwise creates a new GameObject carrying
                // one.
                _inst = FindObjectOfType(typeof(RoadManager)) as RoadManager;
                if (_inst == null)
                {
                    GameObject manager = new GameObject("RoadManager");
                    _inst = manager.AddComponent<RoadManager>();
                }
            }
            return _inst;
        }
    }

    //获得一条路径
    List<PathPointLine> lineList = new List<PathPointLine>();
    Vector2 lineTextureOffset = Vector2.zero;
    /// <summary>
    /// Reuses the first idle line, else creates and keeps a new one. Active is set before
    /// returning, so the next call cannot hand out the same line.
    /// </summary>
    public PathPointLine GetLine()
    {
        PathPointLine _activeLine = null;
        foreach (PathPointLine _pLine in lineList)
        {
            if (!_pLine.IsActive)
            {
                _activeLine = _pLine;
                break;
            }
        }
        if (null == _activeLine)
        {
            _activeLine = new PathPointLine();
            lineList.Add(_activeLine);
        }
        _activeLine.Active();
        return _activeLine;
    }

    public static Material LineMaterial
    {
        get
        {
            if (null == lineMaterial)
            {
                LoadLineMaterial();
            }
            return lineMaterial;
        }
    }

    public static GameObject TargetCircle
    {
        get
        {
            if (null == targetCircle)
            {
                // Loads the prefab once from Resources and caches it for later calls.
                targetCircle = (GameObject)Resources.Load("Prefab/Others/targetCircle");
            }
            return targetCircle;
        }
    }

    static void LoadLineMaterial()
    {
        if (null == lineMaterial)
        {
            lineMaterial = Resources.Load("Material/PathLine") as Material;
        }
    }

    void Awake()
    {
        if (_inst == null)
        {
            // Only the first instance becomes the singleton; later ones still run the rest of
            // Awake and overwrite the static bounds.
            _inst = this;
        }
        // Marker heights are forced to 50 and -280 in local space, so the world band depends on
        // this object's transform, not on where the markers were placed.
        roadUp.transform.localPosition = new Vector3(0f, 50f, 0f);
        roadBottom.transform.localPosition = new Vector3(0f, -280f, 0f);
        if (null == roadBottom || null == roadUp)
        {
            Debug.LogError("Please Set Road");
        }
        else
        {
            roadUpY = roadUp.position.y;
            roadBottomY = roadBottom.position.y;
            // An inverted band is only logged; the values are still stored.
            if (roadUpY <= roadBottomY)
            {
                Debug.LogError("Road Set Error , roadUpY must larger than roadBottomY!!!");
            }
        }
        lineOffset = 1f;
    }

    float lineOffset;
    void Update()
    {
        // Negative fractional part of the time: at 3.25 s this is -0.25. The texture scrolls one
        // full tile per second and wraps.
        lineOffset = (Time.time - (int)Time.time) * -1;
        lineTextureOffset.x = lineOffset;
        // The material is shared, so every path line scrolls in step.
        LineMaterial.mainTextureOffset = lineTextureOffset;
    }

    void OnDestroy()
    {
        lineList.Clear();
        // Clearing the singleton lets Inst find or create a fresh one.
        _inst = null;
    }

    /// <summary>
    /// 强制将出生点拉回到合理点上
    /// </summary>
    /// <returns></returns>
    public static Vector3 ClampPoint(Vector3 _point)
    {
        // Only Y is clamped into the band; X is returned unchanged.
        if (_point.y > roadUpY)
        {
            _point.y = roadUpY;
        }
        else if (_point.y < roadBottomY)
        {
            _point.y = roadBottomY;
        }
        return _point;
    }

    /// <summary>
    /// 随机获得一个合理的Y坐标
    /// </summary>
    /// <returns></returns>
    public static float GetRandomY()
    {
        // Float Random.Range, so both band edges can be returned.
        float _ry = UnityEngine.Random.Range(roadBottomY, roadUpY);
        return _ry;
    }

    /// <summary>
    /// 检测当前坐标Y是否可以移动
    /// </summary>
    /// <param name="_y"></param>
    /// <returns></returns>
    public static bool IsValid_Y(float _y)
    {

        // Both edges count as valid.
        if (_y > roadUpY || _y < roadBottomY)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 检测当前坐标Y是否可以拖拽
    /// </summary>
    /// <param name="_y"></param>
    /// <returns></returns>
    public static bool IsValidDrag_Y(float _y)
    {

        // Dragging allows 30 units above the top edge but nothing below the bottom.
        if (_y > roadUpY + 30f || _y < roadBottomY)
        {
            return false;
        }
        return true;
    }

    //Debug
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws both edges as 6000-unit red lines centred on x 0.
        Gizmos.DrawLine(new Vector3(-3000f, roadUpY, 0f), new Vector3(3000f, roadUpY, 0f));
        Gizmos.DrawLine(new Vector3(-3000f, roadBottomY, 0f), new Vector3(3000f, roadBottomY, 0f));
    }
}
