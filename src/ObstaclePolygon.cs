/*
 * Obstacle component whose shape is the convex polygon through its node transforms' world
 * positions. Start builds that polygon and then registers the component with ObstacleManager, and
 * OnDestroy unregisters it. Point tests and detour paths are delegated to ConvexPolygon. The node
 * outline is also drawn as editor gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstaclePolygon : MonoBehaviour
{
    public ObstacleType obsType;
    public Transform[] nodes;
    /// <summary>
    /// Stays null until Start, so the polygon answers queries only after Start runs.
    /// </summary>
    ConvexPolygon convexPolygon;

    void Start()
    {
        // Builds the shape before registering, so the manager never holds this polygon with
        // convexPolygon still unset.
        InitPolygon();
        ObstacleManager.Instance.RegisterObstacle(this);
    }

    void OnDestroy()
    {
        ObstacleManager.Instance.RemoveObstacle(this);
    }

    /// <summary>
    /// 初始化障碍物多边形
    /// </summary>
    void InitPolygon()
    {
        Vector3[] _points = new Vector3[nodes.Length];
        for (int i = 0; i < nodes.Length; ++i)
        {
            // Positions are copied once at Start; moving the nodes afterwards does not change the
            // collision shape.
            Vector3 temp = nodes[i].position;
            _points[i] = temp;
        }
        convexPolygon = new ConvexPolygon(_points);
    }

    /// <summary>
    /// 检测给定的世界点是否在凸多边形内
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public bool IsPointInPolygon(Vector3 point)
    {
        return convexPolygon.IsPointInPolygon(point);
    }

    /// <summary>
    /// 找到绕开障碍物的路径
    /// </summary>
    /// <param name="_startPoint"></param>
    /// <param name="_endPoint"></param>
    /// <returns></returns>
    public List<Vector3> FindPath(Vector3 _startPoint, Vector3 _endPoint)
    {
        // Returns the detour list from ConvexPolygon as is; ObstacleManager appends its points to
        // the full route.
        List<Vector3> obstaclePath = convexPolygon.FindPath(_startPoint, _endPoint);
        return obstaclePath;
    }

    //Debug
    void OnDrawGizmos()
    {
        // Draws consecutive node edges plus a closing edge from the last node back to the first;
        // with fewer than two nodes nothing is drawn.
        if (nodes.Length > 1)
        {
            for (int i = 0; i < nodes.Length - 1; ++i)
            {
                Vector3 _uLeft = nodes[i].position;
                Vector3 _uRight = nodes[i + 1].position;
                Gizmos.DrawLine(_uLeft, _uRight);
            }

            Vector3 _rUp = nodes[nodes.Length - 1].position;
            Vector3 _rDown = nodes[0].position;
            Gizmos.DrawLine(_rUp, _rDown);
        }
    }
}
