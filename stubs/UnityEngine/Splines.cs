// Stand-in for Unity's Splines package: containers of knots, evaluated as straight lines from knot to knot.
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;

namespace UnityEngine.Splines
{
    public enum TangentMode { AutoSmooth }

    public struct BezierKnot
    {
        public float3 Position, TangentIn;
        public quaternion Rotation;
    }

    // Tangents do not bend the curves here: positions, tangents and lengths are those of the polyline through the knots
    // (closed: back to the first knot). Normalized t runs by distance along it, as Unity's does along the spline.
    public class Spline : IEnumerable<BezierKnot>
    {
        List<BezierKnot> m_Knots = new List<BezierKnot>();
        public bool Closed { get; set; }
        public IEnumerable<BezierKnot> Knots => m_Knots;
        public int Count => m_Knots.Count;
        public void Add(BezierKnot knot) => m_Knots.Add(knot);
        public void SetTangentMode(int index, TangentMode mode) { }
        int CurveCount => Closed ? Count : Count - 1;
        Vector3 Start(int curve) => m_Knots[curve % Count].Position;
        Vector3 End(int curve) => m_Knots[(curve + 1) % Count].Position;
        public float GetCurveLength(int index) => Vector3.Distance(Start(index), End(index));

        public float GetLength()
        {
            float length = 0;
            for (int i = 0; i < CurveCount; i++) length += GetCurveLength(i);
            return length;
        }

        int Locate(float t, out float curveT)
        {
            float d = Mathf.Clamp01(t) * GetLength();
            int i = 0;
            for (; i < CurveCount - 1 && d > GetCurveLength(i); i++) d -= GetCurveLength(i);
            float l = GetCurveLength(i);
            curveT = l > 0 ? Mathf.Clamp01(d / l) : 0;
            return i;
        }

        public float3 EvaluatePosition(float t) { int i = Locate(t, out float f); return Vector3.Lerp(Start(i), End(i), f); }
        public float3 EvaluateTangent(float t) { int i = Locate(t, out _); return End(i) - Start(i); }
        public IEnumerator<BezierKnot> GetEnumerator() => m_Knots.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SplineContainer : MonoBehaviour
    {
        public Spline Spline { get; set; } = new Spline();
        public float3 EvaluatePosition(float t) => transform.TransformPoint(Spline.EvaluatePosition(t));
        public float3 EvaluateTangent(float t) => transform.TransformDirection(Spline.EvaluateTangent(t));
        public float CalculateLength() => Spline.GetLength() * transform.lossyScale.x; // uniform scale assumed
    }

    public class SplineAnimate : MonoBehaviour { }
}
