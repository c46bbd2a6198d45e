/*
 * Evaluates a piecewise cubic Bézier path stored as control points in anchorPointsWithTangents.
 * Neighbouring segments share an endpoint, so each segment starts three entries after the previous
 * one. Both evaluators map a normalised time in 0..1 onto the segments, one per pair of anchors
 * plus a closing segment when isClosed is set, then evaluate the chosen segment at its local time.
 */
using UnityEngine;
using System.Collections.Generic;


public class SplinePath : MonoBehaviour
{
    public bool isClosed;
    public List<Vector3> anchorPoints = new List<Vector3>();
    public List<Vector3> anchorPointsWithTangents = new List<Vector3>();
    public List<Vector3> curvePoints = new List<Vector3>();
    public float pointSpacing = 1;
    public float tension = 0.5f;
    
    // Evaluator functions

    public Vector3 EvaluateByTime(float time){
      // An open path with n anchors spans n-1 segments and a closed one spans n. With 10 control
      // points (three segments), time 0.5 becomes 1.5, which is segment 1 at local time 0.5, using
      // control points 3 to 6.
      time = Mathf.Clamp01(time) * (isClosed ? anchorPoints.Count : anchorPoints.Count - 1);
      // Capping at the last segment makes time 1 land on the end: 3.0 becomes segment 2 with local
      // time 1.
      int segment = Mathf.Min((int)time, (anchorPointsWithTangents.Count - 4) / 3);
      time -= segment;
      segment *= 3;
      segment = Mathf.Clamp(segment, 0, anchorPointsWithTangents.Count - 4);

      return EvaluateCubic(anchorPointsWithTangents[segment], anchorPointsWithTangents[segment + 1], anchorPointsWithTangents[segment + 2], anchorPointsWithTangents[segment + 3], time);
    }

      public Vector3 EvaluateDirectionByTime(float time){
      time = Mathf.Clamp01(time) * (isClosed ? anchorPoints.Count : anchorPoints.Count - 1);
      int segment = Mathf.Min((int)time, (anchorPointsWithTangents.Count - 4) / 3);
      time -= segment;
      segment *= 3;
      segment = Mathf.Clamp(segment, 0, anchorPointsWithTangents.Count - 4);

      return GetFirstDerivative(anchorPointsWithTangents[segment], anchorPointsWithTangents[segment + 1], anchorPointsWithTangents[segment + 2], anchorPointsWithTangents[segment + 3], time);
    }

    /// <summary>
    /// Interpolates between the two lerps of neighbouring points, one step of repeated linear
    /// interpolation.
    /// </summary>
    public static Vector3 EvaluateQuadratic(Vector3 a, Vector3 b, Vector3 c, float t)
    {
        Vector3 p0 = Vector3.Lerp(a, b, t);
        Vector3 p1 = Vector3.Lerp(b, c, t);
        return Vector3.Lerp(p0, p1, t);
    }

    public static Vector3 EvaluateCubic(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
    {
        Vector3 p0 = EvaluateQuadratic(a, b, c, t);
        Vector3 p1 = EvaluateQuadratic(b, c, d, t);
        return Vector3.Lerp(p0, p1, t);
    }

 public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        // This is the unnormalised derivative of the cubic; its length varies along the curve, and
        // callers that need only a direction can ignore it.
        return
            3f * oneMinusT * oneMinusT * (p1 - p0) +
            6f * oneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2);
    }
}
