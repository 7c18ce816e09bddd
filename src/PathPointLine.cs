/*
 * Wraps a Vectrosity VectorLine over a fixed 150-point buffer that callers fill by index and draw
 * over a sub-range. Active and Disactive flag the line as in use, which RoadManager.GetLine checks
 * to reuse idle lines.
 */
using System;
using UnityEngine;
using Vectrosity;

[Serializable]
public class PathPointLine
{
    /// <summary>
    /// The VectorLine is built over this array, so writes here show up on the next draw.
    /// </summary>
    Vector3[] linePoints;
    VectorLine line;
    int maxPoints = 150;
    int lineWidth = 16;
    bool isActive;

    public PathPointLine()
    {
        linePoints = new Vector3[maxPoints];
        // Reads RoadManager.LineMaterial, so creating the first line also loads the shared path
        // material.
        line = new VectorLine("Path", linePoints, RoadManager.LineMaterial, lineWidth, LineType.Continuous, Joins.Weld);
        isActive = false;
        line.active = false;
    }

    public bool IsActive { get { return isActive; } }

    public void AddPoint(int _idx, Vector3 _point)
    {
        // Indices of 150 or more are dropped silently.
        if (_idx >= maxPoints)
        {
            return;
        }
        linePoints[_idx] = _point;
        // Every point is drawn at z 301 whatever z the caller passes.
        linePoints[_idx].z = 301f;
    }

    public void Draw(int _startIdx, int _endIdx)
    {
        line.drawStart = _startIdx;
        // Only points from _startIdx to _endIdx are drawn; the rest of the buffer is left unused.
        line.drawEnd = _endIdx;
        line.Draw3D();
    }

    public void Active()
    {
        isActive = true;
        if (null != line)
        {
            line.active = true;
        }
    }

    public void Disactive()
    {
        isActive = false;
        if (null != line)
        {
            line.active = false;
            // A drawEnd of 0 means the line is already blank, so the redraw is skipped.
            if (line.drawEnd == 0)
            {
                return;
            }
            // Drawing an empty 0–0 range clears the points still on screen.
            line.drawStart = 0;
            line.drawEnd = 0;
            line.Draw3D();
        }
    }
}
