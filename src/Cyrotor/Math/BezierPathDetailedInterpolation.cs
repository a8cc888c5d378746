/*
 * Builds a smooth curve through every control point by splitting it into cubic Bezier subcurves,
 * one per pair of neighbouring points. All sampling, slowdown and queries are delegated to a
 * BezierPathDetailed built for each subcurve. RefineControlPoints inserts tangent handles around
 * each point; BuildCurve then groups the refined list into overlapping runs of four, builds each
 * subcurve and sums their lengths. The query overrides map an overall distance or arc index onto
 * one subcurve. BuildCurve must run before any query, because subCurves is only created there.
 */
namespace Cyrotor.Math {
using System;

using UnityEngine;

using System.Collections.Generic;

// NB: I used this class to compute functions, but consider that every point or rotation is used. It means that possible change of precision is only implemented for accurate curve contruction. It's quite possible to compute function on the fly (without curve object) on given precision.

/// <summary>
/// Based on BezierPathDetailed this path implementation computes interpolation with tangents and incremented control points
/// </summary>
public class BezierPathDetailedInterpolation : BezierPathDetailed {
    #region Members

    /// <summary>
    /// Control points list incremented
    /// </summary>
    private List<Vector3> refinedControlPoints;

    /// <summary>
    /// List of BezierPathDetailed based subcurves
    /// </summary>
    private BezierPathDetailed[] subCurves;

    /// <summary>
    /// Scale of the tangents used to create the refined control points
    /// </summary>
    private float refineControlPointsTangentScale = 0.40f;

    #endregion

    #region Constructors

    /// <summary>
    /// Only turn handling can be on with this constructor, since the acceleration and braking
    /// distances stay 0.
    /// </summary>
    public BezierPathDetailedInterpolation(Vector3[] ctrlPoints, float precision, float criticalAbsAngle, float timeCoefMaxByArc, float scale = 0.4f) : 
        base (ctrlPoints, precision, criticalAbsAngle, timeCoefMaxByArc) {
        this.refinedControlPoints = new List<Vector3>();
        this.refineControlPointsTangentScale = scale;
    }
    
    /// <summary> Construction of the class needs several control points to compute the curve. The others arguments are for curve improvement needs. </summary>
    public BezierPathDetailedInterpolation(Vector3[] ctrlPoints, float precision, float criticalAbsAngle, float timeCoefMaxByArc, float accelerationDistance, float brakingDistance, float scale = 0.4f)
        : base (ctrlPoints, precision, criticalAbsAngle, timeCoefMaxByArc, accelerationDistance, brakingDistance) {
        this.refinedControlPoints = new List<Vector3>();
        this.refineControlPointsTangentScale = scale;
    }

    #endregion
    
    #region Public API

    public override object Clone() {
        // The clone shares the subCurves array and the refinedControlPoints list with the
        // original.
        BezierPathDetailedInterpolation clone = (BezierPathDetailedInterpolation)this.MemberwiseClone();
        return clone;
    }

    public override void BuildCurve() {        
        // The base BuildCurve is not called, so the inherited arcData stays empty and the
        // overrides below answer from subCurves.
        this.arcData.Clear();
        this.CurveLength = 0.0f;

        //compute tangents
        this.RefineControlPoints();

        //compute the detailed version of the overall curve through several cubic Bezier subcurves
        int subCurveCount = (refinedControlPoints.Count - 1) / 3;
        this.subCurves = new BezierPathDetailed[subCurveCount];
        int pos = 0;
        for (int i = 0; i < subCurveCount; i++) {
            //create a control point list for support curve computing
            List<Vector3> subControlPoints = new List<Vector3>();
            for (int j = 0; j < 4; j++) {
                subControlPoints.Add(refinedControlPoints[j + pos]);
            }
            // Advancing by 3 rather than 4 starts each subcurve on the anchor where the previous
            // one ended, so the curve stays continuous.
            pos += 3;
            
            float accDist = 0.0f;
            float brkDist = 0.0f;
            // Acceleration goes only to the first subcurve and braking only to the last, so the
            // ramps sit at the ends of the whole path. A ramp distance longer than that subcurve
            // is not carried into its neighbour.
            if (i == 0) {
                accDist = this.AccelerationDistance;
            }
            if (i == subCurveCount - 1) {
                brkDist = this.BrakingDistance;
            }
            
            //create support subcurve
            this.subCurves[i] = new BezierPathDetailed(subControlPoints.ToArray(), this.PrecisionStep, this.CriticalAbsAngle, this.TimeCoefMaxByArc, accDist, brkDist);
            this.subCurves[i].BuildCurve();
            this.CurveLength += this.subCurves[i].CurveLength;
        }

        //compute overall RequestedTimeCoef with weighted subcurves' ones
        if (this.ImproveCurveEnabled) {
            // The overall coefficient is the length-weighted average of the subcurves' ones.
            // Example: lengths 30 and 10 with coefficients 1.2 and 1.0 give 0.75 * 1.2 + 0.25 *
            // 1.0 = 1.15.
            this.RequestedTimeCoef = 0.0f;
            for (int i = 0; i < subCurves.Length; i++) {
                float weight = this.subCurves[i].CurveLength / this.CurveLength;
                this.RequestedTimeCoef += (this.subCurves[i].RequestedTimeCoef * weight);
            }
        } else {
            this.RequestedTimeCoef = 1.0f;
        }
    }
   
    /// <summary> <see cref="BezierPathDetailed.GetCurvePositionAndRotation(float, out Vector3, out Quaternion)"/> </summary>
    public override bool GetCurvePositionAndRotation(float distance, out Vector3 position, out Quaternion rotation) {
        position = Vector3.zero;
        rotation = Quaternion.identity;

        float currentLength = 0.0f;
        for (int i = 0; i < subCurves.Length; i++) {
            // The first subcurve ending beyond distance, or the last one at its end, answers with a
            // distance local to it.
            // A distance exactly on a junction goes to the later subcurve, as its start. Past the
            // total length nothing matches, and zero, identity and false
            // come back.
            if (distance < currentLength + subCurves[i].CurveLength || (i == subCurves.Length - 1 && distance <= currentLength + subCurves[i].CurveLength)) {
                return subCurves[i].GetCurvePositionAndRotation(distance - currentLength, out position, out rotation);
            }
            currentLength += subCurves[i].CurveLength;
        }

        return false;
    }

    /// <summary> <see cref="BezierPathDetailed.GetCurvePositionAndRotation(float, ref BezierPathDetailed.ArcData, out Vector3, out Quaternion)"/> </summary>
    public override bool GetCurvePositionAndRotation(float distance, ref ArcData referenceArc, out Vector3 position, out Quaternion rotation) {
        position = Vector3.zero;
        rotation = Quaternion.identity;

        float currentLength = 0.0f;
        for (int i = 0; i < subCurves.Length; i++) {
            if (distance < currentLength + subCurves[i].CurveLength) {
                // referenceArc comes back from whichever subcurve answered, so its Index and
                // AccumulatedLength are local to that subcurve.
                return subCurves[i].GetCurvePositionAndRotation(distance - currentLength, ref referenceArc, out position, out rotation);
            }
            currentLength += subCurves[i].CurveLength;
        }

        // At or past the total length this overload clamps to the end pose of the last subcurve, unlike
        // the overload without a reference arc.
        return subCurves[subCurves.Length - 1].GetCurvePositionAndRotation(subCurves[subCurves.Length - 1].CurveLength, ref referenceArc, out position, out rotation);
    }

    /// <summary> <see cref="BezierPathDetailed.GetArcsCount()"/> </summary>
    public override int GetArcsCount() {
        int arcsCount = 0;
        for (int i = 0; i < subCurves.Length; i++) {
            // The total includes each subcurve's zero-length closing arc.
            arcsCount += subCurves[i].GetArcsCount();
        }
        return arcsCount;
    }

    /// <summary> <see cref="BezierPathDetailed.GetArcByIndex(int)"/> </summary>
    public override ArcData GetArcByIndex(int arcIndex) {
        for (int i = 0; i < subCurves.Length; i++) {
            // Arc indexes run across all subcurves: each subcurve that returns null has its count
            // subtracted before the next is asked. Example: counts 5 and 5 with index 7 give null
            // from the first and arc 2 of the second.
            ArcData result = subCurves[i].GetArcByIndex(arcIndex);
            if (result != null) {
                return result;
            } else {
                arcIndex -= subCurves[i].GetArcsCount();
            }
        }
        return null;
    }

    #endregion

    #region Private Implementation

    private void RefineControlPoints() {
        // Needs at least two control points, since the first point reads its next neighbour. Each
        // anchor's incoming and outgoing handles are placed on one line through it, so tangent
        // directions match where subcurves meet.
        refinedControlPoints.Clear();
        for (int i = 0; i < controlPoints.Length; ++i) {
            if (i == 0) {
                //first positions: we create a "fake" point by computing a tangent between the first control (anchor) point and the second one
                Vector3 first = controlPoints[i];
                Vector3 next = controlPoints[i + 1];
                Vector3 dir = next - first;

                // End handles lie along the full vector to the neighbour, scaled by
                // refineControlPointsTangentScale. With scale 0.4 and a neighbour 10 away, the
                // handle is 4 from the end point.
                Vector3 fakeFirstCtrlPoint = first + this.refineControlPointsTangentScale * dir;
                refinedControlPoints.Add(first);    // we must ensure begining of subcurve to pass to controlPoints positions
                refinedControlPoints.Add(fakeFirstCtrlPoint);
            } else if (i == controlPoints.Length - 1) {
                //last positions: we create a "fake" point by computing a tangent between the last control (anchor) point and the previous one
                Vector3 previous = controlPoints[i - 1];
                Vector3 last = controlPoints[i];
                Vector3 dir = last - previous;
                
                Vector3 fakeLastCtrlPoint = last - this.refineControlPointsTangentScale * dir;
                refinedControlPoints.Add(fakeLastCtrlPoint);
                refinedControlPoints.Add(last);
            } else {
                //middle points: we create two new "fake" points by computing two tangents vectors (with half cut distance ratio):
                // - one stretching back to the previous control (anchor) point
                // - the other stretching forward to the next control (anchor) point
                Vector3 previous = controlPoints[i - 1];
                Vector3 current = controlPoints[i];
                Vector3 next = controlPoints[i + 1];
                // Both middle handles share the direction from the previous anchor to the next,
                // each scaled by the distance to its own neighbour. Example with scale 0.4:
                // previous (0,0,0), current (10,0,0) and next (10,10,0) give handles near
                // (7.17,-2.83,0) and (12.83,2.83,0).
                Vector3 dir = Vector3.Normalize(next - previous);

                Vector3 fakePrevCtrlPoint = current - this.refineControlPointsTangentScale * dir * (current - previous).magnitude;
                Vector3 fakeNextCtrlPoint = current + this.refineControlPointsTangentScale * dir * (next - current).magnitude;
                // Adding handle, anchor, handle keeps every anchor at a multiple of 3 in the
                // refined list, which BuildCurve's step of 3 relies on.
                refinedControlPoints.Add(fakePrevCtrlPoint);
                refinedControlPoints.Add(current);
                refinedControlPoints.Add(fakeNextCtrlPoint);
            }
        }
    }

    #endregion
}
}
