using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named path for iTween whose nodes are kept relative to this object, so the path moves with it.
/// Paths are kept in a table by name from their first enabling until they are destroyed; GetPath
/// turns a path's nodes into world positions.
/// </summary>
public class iTweenLocalPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

    /// <summary>
    /// Names are stored lower case, so a lookup ignores case.
    /// </summary>
    private static Dictionary<string, iTweenLocalPath> paths = new Dictionary<string, iTweenLocalPath>();

    void OnEnable()
    {
        if (!string.IsNullOrEmpty(pathName))
        {
            paths[pathName.ToLower()] = this;
        }
    }

    void OnDestroy()
    {
        iTweenLocalPath path;
        if (!string.IsNullOrEmpty(pathName) && paths.TryGetValue(pathName.ToLower(), out path) && path == this)
        {
            paths.Remove(pathName.ToLower());
        }
    }

    /// <summary>
    /// World positions of the named path's nodes, or null (with an error) when no path has that name.
    /// </summary>
    public static Vector3[] GetPath(string requestedName)
    {
        iTweenLocalPath path;
        if (requestedName == null || !paths.TryGetValue(requestedName.ToLower(), out path) || path == null)
        {
            Debug.LogError("No path with the name " + requestedName + " exists!");
            return null;
        }

        Vector3[] points = new Vector3[path.nodes.Count];
        for (int i = 0; i < points.Length; i++)
        {
            points[i] = path.transform.TransformPoint(path.nodes[i]);
        }
        return points;
    }
}
