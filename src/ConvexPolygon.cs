/*
 * Holds a polygon's vertices and its x/y bounding box, and answers point containment and detour
 * routing. IsPointInPolygon rejects points outside the box, then sums the signed angles each edge
 * subtends at the point. FindPath checks whether the direct segment crosses any edge. If it does,
 * _CalcPath builds one vertex chain in each turning direction, and CalcPathWeight picks the
 * cheaper chain. Only x and y take part in the geometry, and the bounds are computed once, in the
 * constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConvexPolygon
{
    /// <summary>
    /// Vertices in boundary order. The last vertex connects back to the first to close the shape.
    /// </summary>
    private Vector3[] polygonPoints;

    /// <summary>
    /// The bounding box is filled in by CalcBound and used as a quick rejection test.
    /// </summary>
    private float leftX;
    private float rightX;
    private float upY;
    private float downY;

    public ConvexPolygon(Vector3[] _polygonPoints)
    {
        polygonPoints = _polygonPoints;
        CalcBound();
    }

    private void CalcBound()
    {
        // Starting from these extremes lets the first vertex set all four bounds. With an empty
        // array they keep these values.
        leftX = float.MaxValue;
        rightX = float.MinValue;
        upY = float.MinValue;
        downY = float.MaxValue;

        for (int i = 0; i < polygonPoints.Length; i++)
        {
            Vector3 current = polygonPoints[i];
            leftX = current.x < leftX ? current.x : leftX;
            rightX = current.x > rightX ? current.x : rightX;
            downY = current.y < downY ? current.y : downY;
            upY = current.y > upY ? current.y : upY;
        }
    }

    /// <summary>
    /// See whether point in polygon,include on the border    
    /// </summary>
    public bool IsPointInPolygon(Vector3 point)
    {
        // Fewer than three vertices never contain a point.
        if (polygonPoints.Length < 3)
            return false;

        if (point.x < leftX || point.x > rightX || point.y < downY || point.y > upY)
            return false;

        float angleTotal = 0;

        Vector3 current, next;
        Vector2 v1 = Vector2.zero, v2 = Vector2.zero;

        for (int i = 0; i < polygonPoints.Length; i++)
        {
            current = polygonPoints[i];

            // Wraps around so the closing edge from the last vertex to the first is included.
            if (i == polygonPoints.Length - 1)
                next = polygonPoints[0];
            else
                next = polygonPoints[i + 1];

            v1.x = current.x - point.x;
            v1.y = current.y - point.y;

            v2.x = next.x - point.x;
            v2.y = next.y - point.y;

            // Vector2.Angle is unsigned (0 to 180), so the turning direction decides whether it is
            // added or subtracted.
            if (MyMathUtil.IsVectorClockwise(v1, v2))
            {
                angleTotal -= Vector2.Angle(v1, v2);
            }
            else
            {
                angleTotal += Vector2.Angle(v1, v2);
            }
        }

        // Around an inside point the signed angles total ±360, and around an outside point they
        // total about 0. The tolerance is 0.1 degrees. For example, at the centre of a square each
        // edge subtends 90 degrees, giving 360, so the result is true.
        if (Mathf.Abs(Mathf.Abs(angleTotal) - 360) < 0.1f) return true;
        return false;
    }

    /// <summary>
    /// Return the points that consistent the shortest path form start to end circumventing the polygon,
    /// if start-end line don't cross the polygon,the result only consist the start and end point
    /// </summary>
    /// <returns></returns>
    public List<Vector3> FindPath(Vector3 _startPoint, Vector3 _endPoint)
    {
        List<Vector3> result = new List<Vector3>();

        // If no edge is crossed, the path is just the start point and the end point.
        if (CrossPolygon(_startPoint, _endPoint))
        {
            List<Vector3> pathClockWise = _CalcPath(_startPoint, _endPoint, true);
            List<Vector3> pathCounterClockWise = _CalcPath(_startPoint, _endPoint, false);

            float clockWiseLength = CalcPathWeight(pathClockWise);
            float counterClockWiseLength = CalcPathWeight(pathCounterClockWise);

            // On a tie the clockwise path is kept.
            result = (counterClockWiseLength < clockWiseLength) ? pathCounterClockWise : pathClockWise;
        }
        else
        {
            result.Add(_startPoint);
            result.Add(_endPoint);
        }

        return result;
    }

    /// <summary>
    /// Walks greedily from the start point. At each step it takes the first vertex not already in
    /// the path whose direction from the current point has every other vertex on one side: the
    /// clockwise side when _clockwise is true, otherwise the counterclockwise side. It moves there
    /// and repeats until the endpoint can be reached without crossing or no such vertex remains.
    /// The path always begins with the start point and ends with the end point.
    /// </summary>
    private List<Vector3> _CalcPath(Vector3 _startPoint, Vector3 _endPoint, bool _clockwise)
    {
        int polygonAmount = polygonPoints.Length;

        List<Vector3> pathSave = new List<Vector3>();
        Vector3 toCheckPoint = _startPoint;

        pathSave.Add(toCheckPoint);

        while (true)
        {
            //checked whether start-endPoint line cross the polygon,if not ,add the endPoint to the path
            if (!CrossPolygon(toCheckPoint, _endPoint))
            {
                pathSave.Add(_endPoint);
                break;
            }

            bool updatedFlag = false;
            for (int i = 0; i < polygonAmount; i++)
            {
                // Vertex already in the path,avoid dead-loop
                if (pathSave.Contains(polygonPoints[i])) 
                    continue;

                // vector for check "clockwise"
                Vector3 curClockWiseVector = polygonPoints[i] - toCheckPoint;
                bool allClockWise = true; //to avoid has vertex on the left-hand side of curClockWiseVector,
                                          //that vertex should not be added into path
                for (int j = 0; j < polygonAmount; j++)
                {
                    // When the current point is itself a vertex, that vertex is excluded from the
                    // side test.
                    if (i == j||polygonPoints[j]==toCheckPoint) //vertex in itself
                        continue;
                    Vector3 otherClockWiseVector = polygonPoints[j] - toCheckPoint;

                    if (_clockwise)
                    {
                        if (MyMathUtil.IsVectorClockwise(curClockWiseVector, otherClockWiseVector))
                        {
                            allClockWise = false;
                            break;
                        }
                    }
                    else
                    {
                        if (!MyMathUtil.IsVectorClockwise(curClockWiseVector, otherClockWiseVector))
                        {
                            allClockWise = false;
                            break;
                        }
                    }
                }

                if (allClockWise)
                {
                    toCheckPoint = polygonPoints[i];
                    pathSave.Add(toCheckPoint);
                    updatedFlag = true;
                    break;
                }
            }

            //end checked,not found more path,just connected endPoint
            if (!updatedFlag)
            {
                pathSave.Add(_endPoint);
                break;
            }
        }

        return pathSave;
    }

    /// <summary>
    /// Checks the segment against each edge in turn and stops at the first hit.
    /// </summary>
    private bool CrossPolygon(Vector3 startPoint, Vector3 endPoint)
    {
        bool isCross = false;

        int pointsAmount = polygonPoints.Length;

        // Fewer than two vertices form no edge, so nothing can be crossed.
        if (pointsAmount < 2)
            return isCross;

        for (int i = 0; i < pointsAmount - 1; i++)
        {
            Vector3 point1 = polygonPoints[i];
            Vector3 point2 = polygonPoints[i + 1];
            isCross = IsIntersect(startPoint, endPoint, point1, point2);
            if (isCross) break;
        }

        if (!isCross)
        {
            // This is the closing edge between the last vertex and the first.
            isCross = IsIntersect(startPoint, endPoint, polygonPoints[0], polygonPoints[pointsAmount - 1]);
        }

        return isCross;
    }

    /// <summary>
    /// Parametric segment intersection. Ratio and ratio2 are the positions along the two segments,
    /// and both lying in [0,1] means they meet, endpoints included. For example, (0,0)-(2,2)
    /// against (0,2)-(2,0) gives a denominator of -8 and both ratios 0.5, so they meet at (1,1).
    /// Parallel segments (denominator 0) never count as crossing.
    /// </summary>
    private bool IsIntersect(Vector3 point1, Vector3 point2, Vector3 point3, Vector3 point4)
    {
        bool isCross = false;
        // Segments sharing an endpoint are treated as not crossing. This lets a path leg that ends
        // on a polygon vertex leave the polygon's edges at that vertex.
        if (point1 == point3 || point1 == point4 || point2 == point3 || point2 == point4)
            return false;

        double denominator = (point2.x - point1.x) * (point4.y - point3.y) - (point2.y - point1.y) * (point4.x - point3.x);

        //denominator!=0  exist one intersection
        if (denominator != 0)
        {
            double ratio = ((point1.y - point3.y) * (point4.x - point3.x) - (point1.x - point3.x) * (point4.y - point3.y)) / denominator;
            double ratio2 = ((point1.y - point3.y) * (point2.x - point1.x) - (point1.x - point3.x) * (point2.y - point1.y)) / denominator;
            if (ratio >= 0 && ratio <= 1 && ratio2 >= 0 && ratio2 <= 1)
                isCross = true;
        }
        return isCross;
    }

    #region other method

    private bool CheckTwoLineCrose(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        if (p1 == p3 || p1 == p4 || p2 == p3 || p2 == p4)
            return false;
        return (CheckCrose(p1, p2, p3, p4) && CheckCrose(p1, p2, p3, p4));
    }

    /// <summary>
    /// Straddle test. The product of the two cross products is at most 0 when p3 and p4 lie on
    /// opposite sides of, or on, the line through p1 and p2.
    /// </summary>
    private bool CheckCrose(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        Vector3 p4p3;
        p4p3 = new Vector3();

        Vector3 p4p2;
        p4p2 = new Vector3();

        Vector3 p1p2;
        p1p2 = new Vector3();

        p4p3.x = p3.x - p2.x;
        p4p3.y = p3.y - p2.y;

        p4p2.x = p4.x - p2.x;
        p4p2.y = p4.y - p2.y;

        p1p2.x = p1.x - p2.x;
        p1p2.y = p1.y - p2.y;
        return (CrossMul(p4p3, p1p2) * CrossMul(p4p2, p1p2) <= 0);
    }

    /// <summary>
    /// This is the z part of the 2D cross product, which is positive when pt2 turns
    /// counterclockwise from pt1.
    /// </summary>
    private float CrossMul(Vector3 pt1, Vector3 pt2)
    {
        return (pt1.x * pt2.y - pt1.y * pt2.x);
    }

    #endregion other method


    /// <summary>
    /// Weight of the Path(lenght is the default weight,in may depend on more factor like building level,
    /// unit type)
    /// </summary>
    private float CalcPathWeight(List<Vector3> pointsList)
    {
        // A null list weighs 0, and so does a list of one point.
        if (pointsList == null)
            return 0;
        float pathWeight = 0;

        Vector3 subVector;
        for (int i = 1; i < pointsList.Count; i++)
        {
            subVector = pointsList[i] - pointsList[i - 1];

            // z is dropped, so only planar distance counts.
            subVector.z = 0;

            //caculate offset between them
            if (!RoadManager.IsValid_Y(pointsList[i].y))
            {
                pathWeight += 50 * subVector.magnitude;
            }
            else
            {
                pathWeight += subVector.magnitude;
            }

        }
        return pathWeight;
    }

}
