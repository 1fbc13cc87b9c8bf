// Stand-in for the Vectrosity line asset (sold by its maker, served by no registry).
// Only the members that src/, the example and the tests call. A line keeps its points and widths
// on a GameObject of its own, so that what is drawn can be read back; no pixels are drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public enum Joins { None, Weld }

    // The component on a line's GameObject that leads back to the line.
    public class VectorLineObject : MonoBehaviour
    {
        public VectorLine vectorLine;
    }

    public class VectorLine
    {
        public List<Vector2> points2;
        public float lineWidth;
        public List<float> widths;
        public LineType lineType;
        public Color color = new Color(1, 1, 1);
        public RectTransform rectTransform;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType = LineType.Discrete)
        {
            points2 = points;
            lineWidth = width;
            this.lineType = lineType;
            GameObject go = new GameObject(name);
            go.AddComponent<VectorLineObject>().vectorLine = this;
            rectTransform = go.GetComponent<RectTransform>();
        }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
            : this(name, points, width, lineType)
        {
        }

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType)
            : this(name, points.ConvertAll(p => (Vector2)p), width, lineType)
        {
        }

        public void SetCanvas(Canvas canvas)
        {
            rectTransform.SetParent(canvas.transform);
        }

        public void SetWidths(List<float> lineWidths)
        {
            widths = new List<float>(lineWidths);
        }

        public void Draw()
        {
        }

        // Fills the line with the cubic Bezier curve from anchor1 to anchor2, in the given number of segments.
        public void MakeCurve(Vector2 anchor1, Vector2 control1, Vector2 anchor2, Vector2 control2, int segments)
        {
            points2.Clear();
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments, u = 1 - t;
                float a = u * u * u, b = 3 * u * u * t, c = 3 * u * t * t, d = t * t * t;
                points2.Add(new Vector2(a * anchor1.x + b * control1.x + c * control2.x + d * anchor2.x,
                                        a * anchor1.y + b * control1.y + c * control2.y + d * anchor2.y));
            }
        }
    }
}
