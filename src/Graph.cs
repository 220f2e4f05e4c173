using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps named point series and, on Redraw, their joint bounds. Nothing is rendered.
/// </summary>
public class Graph : MonoBehaviour {
    public class Line {
        public List<Vector2> Points;
        public Color Color;
    }

    private Dictionary<string, Line> lines = new Dictionary<string, Line>();

    public IDictionary<string, Line> Lines { get { return lines; } }

    public float MinX { get; private set; }
    public float MaxX { get; private set; }
    public float MinY { get; private set; }
    public float MaxY { get; private set; }

    public void Clear() {
        lines.Clear();
    }

    /// <summary>
    /// A series set again under the same name replaces the old one.
    /// </summary>
    public void SetData(string name, List<Vector2> points, Color color) {
        lines[name] = new Line { Points = points, Color = color };
    }

    /// <summary>
    /// Bounds over every point of every series; all are 0 when there is no point.
    /// </summary>
    public void Redraw() {
        MinX = MinY = float.MaxValue;
        MaxX = MaxY = float.MinValue;
        foreach (var line in lines.Values) {
            foreach (var p in line.Points) {
                MinX = Mathf.Min(MinX, p.x);
                MaxX = Mathf.Max(MaxX, p.x);
                MinY = Mathf.Min(MinY, p.y);
                MaxY = Mathf.Max(MaxY, p.y);
            }
        }

        if (MinX > MaxX) {
            MinX = MaxX = MinY = MaxY = 0;
        }
    }
}
