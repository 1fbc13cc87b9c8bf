/*
 * Creates Vectrosity lines on a Unity canvas and places each one inside the GameObject named
 * "scrollContent". Line, DashLine and MultiLine shift their points so the first point becomes the
 * local origin. They then draw the line, reparent it and move its RectTransform back to that first
 * point. Curve keeps its points as given and copies only the first point's z. Every method anchors
 * the line to the top-left of its parent and resets the scale after reparenting, so
 * "scrollContent" must exist in the scene before any call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Vectrosity;

namespace ScoreDrawing
{
    public class LineUtils
    {
        public LineUtils()
        {

        }

        //线
        public static VectorLine Line(Canvas canvas, string name, List<Vector3> points, Color color, float width = 1.0f)
        {
            //以第一个点为原点的相对坐标
            List<Vector2> linePoints = new List<Vector2>();
            linePoints.Add(new Vector2(0, 0));
            // Only points[0] and points[1] are read, so the list needs at least two entries and
            // any further points are ignored. For example, (10,-20) and (110,-20) become local
            // points (0,0) and (100,0), and the line is moved back to (10,-20) below.
            linePoints.Add(new Vector2(points[1].x - points[0].x, points[1].y - points[0].y));
            VectorLine l_Line = new VectorLine(name, linePoints, width);
            l_Line.color = color;
            l_Line.SetCanvas(canvas);
            l_Line.Draw();
            // Reparenting comes after Draw. The anchor, pivot and position are set only
            // afterwards, so they are expressed in scrollContent's space rather than the canvas's.
            l_Line.rectTransform.SetParent(GameObject.Find("scrollContent").transform);
            RectTransform rect = l_Line.rectTransform;
            rect.anchorMin = new Vector2(0.0f, 1.0f); rect.anchorMax = new Vector2(0.0f, 1.0f);   // 锚点 -> 左上
            rect.pivot = new Vector2(0, 0);                                                       // 设置控件坐标轴原点为左下 （0,0）
            l_Line.rectTransform.localPosition = points[0];
            // SetParent keeps the world transform by default, which can alter the local scale;
            // resetting it to 1 keeps the point offsets in the parent's units.
            l_Line.rectTransform.localScale = new Vector3(1, 1, 1);
            return l_Line;
        }

        //虚线
        public static VectorLine DashLine(Canvas canvas, string name, List<Vector3> points, Color color, float width = 1.0f)
        {
            //以第一个点为原点的相对坐标
            List<Vector2> linePoints = new List<Vector2>();
            linePoints.Add(new Vector2(0, 0));
            linePoints.Add(new Vector2(points[1].x - points[0].x, points[1].y - points[0].y));
            // Built exactly like Line except with LineType.Discrete, which Vectrosity reads as
            // separate point pairs; with two points that is a single segment.
            VectorLine l_Line = new VectorLine(name, linePoints, width, LineType.Discrete);
            l_Line.color = color;
            l_Line.SetCanvas(canvas);
            l_Line.Draw();
            l_Line.rectTransform.SetParent(GameObject.Find("scrollContent").transform);
            RectTransform rect = l_Line.rectTransform;
            rect.anchorMin = new Vector2(0.0f, 1.0f); rect.anchorMax = new Vector2(0.0f, 1.0f);   // 锚点 -> 左上
            rect.pivot = new Vector2(0, 0);                                                       
            l_Line.rectTransform.localPosition = points[0];
            l_Line.rectTransform.localScale = new Vector3(1, 1, 1);
            return l_Line;
        }

        //多线（设置width）
        public static VectorLine MultiLine(Canvas canvas, string name, List<Vector3> points, Color color, List<float> widthList)
        {
            //以第一个点为原点的相对坐标
            List<Vector2> linePoints = new List<Vector2>();
            linePoints.Add(new Vector2(0, 0));
            // Every point after the first is made relative to points[0], so n points give a
            // continuous, welded line of n-1 segments.
            for (int i = 1; i < points.Count; i++)
            {
                linePoints.Add(new Vector2(points[i].x - points[0].x, points[i].y - points[0].y));
            }
            VectorLine l_Line = new VectorLine(name, linePoints, (Texture)null, 1.0f, LineType.Continuous, Joins.Weld); 
            l_Line.color = color;
            l_Line.SetCanvas(canvas);
            // The per-segment widths from widthList are applied before Draw, so the first draw
            // already uses them.
            l_Line.SetWidths(widthList);
            l_Line.Draw();
            l_Line.rectTransform.SetParent(GameObject.Find("scrollContent").transform);
            RectTransform rect = l_Line.rectTransform;
            rect.anchorMin = new Vector2(0.0f, 1.0f); rect.anchorMax = new Vector2(0.0f, 1.0f);   // 锚点 -> 左上
            rect.pivot = new Vector2(0, 0);                                                       // 设置控件坐标轴原点为左下 （0,0）
            l_Line.rectTransform.localPosition = points[0];
            l_Line.rectTransform.localScale = new Vector3(1, 1, 1);
            return l_Line;
        }

        //曲线
        public static void Curve(Canvas canvas, string name, List<Vector3> curvePoints, Color color, float width = 1.0f)
        {
            int pointCnt = 50; //设置画连线的精度为50个折点 (计算 t 变化时的间隔)
            VectorLine line = new VectorLine(name, new List<Vector2>(pointCnt + 1), 2.0f, LineType.Continuous);
            line.color = color;
            // curvePoints needs at least four entries; they are passed in order to MakeCurve,
            // which fills the line with pointCnt segments.
            line.MakeCurve(curvePoints[0], curvePoints[1], curvePoints[2], curvePoints[3], pointCnt);
            line.SetCanvas(canvas);
            List<float> widthList = new List<float>();
            for (int i = 0; i < pointCnt; ++i)
            {
                // The width ramps up over the first 20% of segments, stays at 5 in the middle and
                // ramps down over the last 20%. With pointCnt 50, i = 0..9 give 0.4 up to 4.0, i =
                // 10..39 give 5.0, and i = 40..49 give 4.0 back down to 0.4.
                if (i < pointCnt * 0.2f)
                    widthList.Add(0.4f + i * 0.4f);
                else if (i < pointCnt * 0.8f)
                    widthList.Add(5.0f);
                else
                    widthList.Add(0.4f + (pointCnt - 1 - i) * 0.4f);
            }
            line.SetWidths(widthList); //使曲线两端细、中间粗
            line.Draw();
            line.rectTransform.SetParent(GameObject.Find("scrollContent").transform);
            RectTransform rect = line.rectTransform;
            rect.anchorMin = new Vector2(0.0f, 1.0f); rect.anchorMax = new Vector2(0.0f, 1.0f);   // 锚点 -> 左上
            rect.pivot = new Vector2(0.5f, 0.5f);                                                       // 设置控件坐标轴原点为中心
            // The curve's points are not shifted to a local origin, so the line sits at the
            // parent's origin and takes only its depth from the first point's z.
            line.rectTransform.localPosition = new Vector3(0, 0, curvePoints[0].z);
            line.rectTransform.localScale = new Vector3(1, 1, 1);
        }

        //阴影曲线
        public static void Slash(Canvas canvas, string name, List<Vector3> SlashPoints, Color color, float width = 1.0f)
        { }
    }

}
