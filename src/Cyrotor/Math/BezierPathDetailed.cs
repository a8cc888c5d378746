/*
 * Samples one Bezier curve of any degree, built from all control points by repeated linear
 * interpolation, into a chain of straight arcs. It then answers position and heading queries by
 * distance along that chain. BuildCurve must run before any query: it fills arcData and
 * CurveLength. When acceleration, braking or turn handling is on, it also sets each arc's
 * SpeedCoef and the overall RequestedTimeCoef. Queries turn a distance into an arc index plus a
 * distance local to that arc, place the point on the arc's straight segment and slerp the heading
 * toward the next arc. Callers that move step by step can hand back the last arc found, so the
 * search walks from there instead of scanning from the start.
 */
namespace Cyrotor.Math {
using System;

using UnityEngine;

using System.Collections.Generic;

// NB: I used this class to compute functions, but consider that every point or rotation is used. It means that possible change of precision is only implemented for accurate curve contruction. It's quite possible to compute function on the fly (without curve object) on given precision.

/// <summary> Decription of the entity computing the Bezier curve (from Bernstein polynomials)
/// The main class use Quaternion computing to generate rotation along the curve.
/// The class also deals with an orientation problem generating 'twisting' arcs.
/// </summary>
[System.Serializable]
public class BezierPathDetailed : ICloneable {
    #region fields to modify by derivate classes

    /// <summary>
    /// List of control points provided to build the curve
    /// </summary>
    protected Vector3[] controlPoints;

    /// <summary>
    /// A list containing, for each arc segment of the curve, its direction and rotation, and its length relative to the approximate length of the curve.
    /// </summary>
    protected List<ArcData> arcData;

    /// <summary>
    /// Tell if we manage acceleration or not
    /// </summary>
    protected bool manageAcceleration;

    /// <summary>
    /// Tell if we manage braking or not
    /// </summary>
    protected bool manageBraking;

    /// <summary>
    /// Tell if we manage turning or not
    /// </summary>
    protected bool manageTurn;
    
    #endregion

    #region Constructors
    
    /// <summary> Construction of the class needs several control points to compute the curve. </summary>
    public BezierPathDetailed(Vector3[] ctrlPoints, float precision, float criticalAbsAngle, float timeCoefMaxByArc) {
        // Stores the caller's array itself, so later edits to it change the next BuildCurve.
        // Acceleration and braking stay off because this overload takes no distances, and
        // AccelerationDistance and BrakingDistance keep 0.
        this.controlPoints = ctrlPoints;
        this.arcData = new List<ArcData>();
        this.PrecisionStep = precision;
        this.CurveLength = 0.0f;
        this.CriticalAbsAngle = criticalAbsAngle;
        this.TimeCoefMaxByArc = timeCoefMaxByArc;
        this.RequestedTimeCoef = 1.0f;
        // Both constructors set InitialRotation and FinalRotation to identity, and BuildCurve does
        // not change them.
        this.InitialRotation = Quaternion.identity;
        this.FinalRotation = Quaternion.identity;
        this.manageAcceleration = false;
        this.manageBraking = false;
        // Turn slowdown is enabled only for a positive critical angle, which keeps the division by
        // CriticalAbsAngle in ImproveCurve away from zero at construction.
        if (criticalAbsAngle > float.Epsilon) {
            this.manageTurn = true;
        } else {
            this.manageTurn = false;
        }
    }
    
    /// <summary> Construction of the class needs several control points to compute the curve. The others arguments are for curve improvement needs. </summary>
    public BezierPathDetailed(Vector3[] ctrlPoints, float precision, float criticalAbsAngle, float timeCoefMaxByArc, float accelerationDistance, float brakingDistance) {
        this.controlPoints = ctrlPoints;
        this.arcData = new List<ArcData>();
        this.PrecisionStep = precision;
        this.CurveLength = 0.0f;
        this.CriticalAbsAngle = criticalAbsAngle;
        this.TimeCoefMaxByArc = timeCoefMaxByArc;
        this.RequestedTimeCoef = 1.0f;
        this.InitialRotation = Quaternion.identity;
        this.FinalRotation = Quaternion.identity;
        this.AccelerationDistance = accelerationDistance;
        this.BrakingDistance = brakingDistance;
        // At construction each handling flag comes on only with a distance above float.Epsilon.
        // The distance properties stay settable afterwards, and the flags do not follow later
        // changes to them.
        if (accelerationDistance > float.Epsilon) {
            this.manageAcceleration = true;
        } else {
            this.manageAcceleration = false;
        }
        if (brakingDistance > float.Epsilon) {
            this.manageBraking = true;
        } else {
            this.manageBraking = false;
        }
        if (criticalAbsAngle > float.Epsilon) {
            this.manageTurn = true;
        } else {
            this.manageTurn = false;
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// List of control points provided to build the curve
    /// </summary>
    public Vector3[] ControlPoints {
        get { return this.controlPoints; }
    }

    /// <summary>
    /// Initial rotation of the arc
    /// </summary>
    public Quaternion InitialRotation {
        get;
        protected set;
    }

    /// <summary>
    /// Final rotation of the arc
    /// </summary>
    public Quaternion FinalRotation {
        get;
        protected set;
    }

    /// <summary>
    /// Control the precision of the curve building. Less the value is, smoother the curve is built.
    /// </summary>
    public float PrecisionStep {
        get;
        set;
    }

    /// <summary> Approximate length of the curve </summary>
    public float CurveLength {
        get;
        protected set;
    }

    /// <summary>
    /// Requested time coef to compensate or complete acceleration, braking or non-linearity between control points.
    /// It's only an approximate information, it's calculated during curve construction.
    /// </summary>
    public float RequestedTimeCoef {
        get;
        set;
    }

    /// <summary>
    /// Critical angle value, with Z axis, from which we slow the speed
    /// </summary>
    public float CriticalAbsAngle {
        get;
        set;
    }

    /// <summary>
    /// Max percentage of speed modification for acceleration, braking or turn, in the case of time factored object along curve
    /// </summary>
    public float TimeCoefMaxByArc {
        get;
        set;
    }

    /// <summary>
    /// Distance allocated to acceleration management
    /// </summary>
    public float AccelerationDistance {
        get;
        set;
    }

    /// <summary>
    /// Distance allocated to braking management
    /// </summary>
    public float BrakingDistance {
        get;
        set;
    }

    /// <summary>
    /// Tells if the curve construction improve or not the curve traversing
    /// </summary>
    public bool ImproveCurveEnabled {
        // Reads the flags fixed in the constructor, not the current property values, so setting
        // AccelerationDistance, BrakingDistance or CriticalAbsAngle later does not switch handling
        // on or off.
        get { return (this.manageAcceleration || this.manageBraking || this.manageTurn); }
    }

    #endregion
        
    #region Public API

    public virtual object Clone() {
        // MemberwiseClone copies fields shallowly. The clone shares the controlPoints array with
        // the original but gets its own copy of the arcs, so BuildCurve on one leaves the other's
        // arcs intact.
        BezierPathDetailed clone = (BezierPathDetailed)this.MemberwiseClone();
        clone.arcData = this.arcData.ConvertAll(arc => (ArcData)arc.Clone());
        return clone;
    }

    /// <summary> This call construct one by one the arcs composing the curve, followed by some improvement on conditions </summary>
    // NB: The more simple way is simply simulating acceleration with a brainbeat by simulation process... but it's less accurate
    public virtual void BuildCurve() {
        // Resetting all three outputs makes BuildCurve repeatable. RequestedTimeCoef restarts at
        // 1, meaning no extra time, and ImproveCurve only adds to it.
        this.arcData.Clear();
        this.CurveLength = 0.0f;
        this.RequestedTimeCoef = 1.0f;

        // With fewer than two points the curve stays empty with CurveLength 0.
        if (this.ControlPoints.Length < 2) {
            Diagnostics.LogError("[BezierCurve] BuildCurve: the curve needs at least 2 control points to be built.");
        } else {
            //compute the first arc data
            Vector3 arcDir = Vector3.forward;
            // The up vector is never updated, so every arc rotation is a look rotation along its
            // direction with world up.
            Vector3 upDir = Vector3.up;
            Vector3 lastArcPosition = this.GetPointAtTime(0.0f);
            float time = 0.0f;

            // Samples the curve at steps of PrecisionStep, which must be positive for the loop to
            // end, and makes each step one straight arc from the previous sample. With
            // PrecisionStep 0.25 the samples fall at 0.25, 0.5, 0.75 and 1.0, giving four arcs
            // before the closing one.
            while (time < 1.0f) {
                float nextTime = time + this.PrecisionStep;
                if (nextTime > 1.0f - this.PrecisionStep * 0.5f) {
                    nextTime = 1.0f;
                }
                Vector3 currentArcPosition = this.GetPointAtTime(nextTime);
                arcDir = currentArcPosition - lastArcPosition;

                // Despite its name this is the chord length in world units. Summed, these chords
                // give CurveLength, which approaches the true length as PrecisionStep shrinks.
                float normalizedArcLength = arcDir.magnitude;
                arcDir = Vector3.Normalize(arcDir);

                // The accumulated length is read before this arc's own length is added, so it is
                // the distance along the curve at which the arc starts.
                ArcData currentArcData = new ArcData(arcData.Count, lastArcPosition, normalizedArcLength, this.CurveLength, arcDir, upDir);

                // The first arc has no predecessor and keeps the RelativeAngle of 1 set by the
                // ArcData constructor. Later arcs get the unsigned angle in degrees between their
                // direction and the previous one, which ImproveCurve reads as turn sharpness.
                if (arcData.Count > 0) {
                    ArcData lastArcData = this.arcData[arcData.Count - 1];
                    float angle = Vector3.Angle(lastArcData.Direction, currentArcData.Direction);
                    currentArcData.RelativeAngle = angle;
                }

                this.CurveLength += normalizedArcLength;
                this.arcData.Add(currentArcData);

                lastArcPosition = currentArcPosition;
                time = nextTime;
            }

            //to ensure a coherent ending rotation compared to initial rotation
            ArcData endArcData = new ArcData(arcData.Count, this.GetPointAtTime(1.0f), 0.0f, this.CurveLength, arcDir, upDir);
            this.arcData.Add(endArcData);

            // ImproveCurve runs after the loop because it weighs each arc by its share of the
            // finished CurveLength.
            if (this.ImproveCurveEnabled) {
                this.ImproveCurve();
            }
        }
    }

    /// <summary> Return the position and orientation corresponding to a given "distance" traveled. </summary>
    /// <returns> True if no problem and false else. </returns>
    public virtual bool GetCurvePositionAndRotation(float distance, out Vector3 position, out Quaternion rotation) {

        position = Vector3.zero;
        rotation = Quaternion.identity;

        // At or past the end, the pose of the closing arc is returned but the method still returns
        // false, the same result as when no arc is found. BuildCurve must have run: with no arcs
        // and CurveLength 0, reading the last arc throws.
        if (distance >= this.CurveLength) {
            ArcData lastArcData = this.arcData[this.arcData.Count - 1];
            position = lastArcData.Position;
            rotation = lastArcData.Rotation;
        } else {
            // On return, distance holds the offset from the arc's start. Example: arcs of lengths
            // 2, 3 and 1 and a distance of 4 give arc 1 with a local distance of 2.
            int arcIndex = this.GetArcDataIndexByDistance(ref distance, null);
            if (arcIndex >= 0) {
                ArcData arc = this.arcData[arcIndex];

                // The point moves along the arc's straight segment, so positions are piecewise
                // linear at the sampling precision.
                position = arc.Position + (arc.Direction * distance);

                // Heading blends from this arc's rotation to the next arc's as the local distance
                // goes from 0 to the arc length: distance 2 on an arc of length 4 takes the
                // halfway slerp. Unity's Slerp clamps its factor to [0,1]. A zero-length arc keeps
                // identity and returns false.
                if (arc.Length != 0.0f && arcIndex < this.arcData.Count - 1) {
                    float slerpValue = distance / arc.Length;
                    ArcData nextArc = this.arcData[arcIndex + 1];

                    rotation = Quaternion.Slerp(arc.Rotation, nextArc.Rotation, slerpValue);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary> Return the position and orientation corresponding to a given "distance" traveled. </summary>
    /// <returns> True if no problem and false else. </returns>
    public virtual bool GetCurvePositionAndRotation(float distance, ref ArcData referenceArc, out Vector3 position, out Quaternion rotation) {

        position = Vector3.zero;
        rotation = Quaternion.identity;

        if (distance >= this.CurveLength) {
            ArcData lastArcData = this.arcData[this.arcData.Count - 1];
            // The arc used is written back, so passing it into the next call starts the search
            // here and walks only a few arcs when the distance changes a little.
            referenceArc = lastArcData;
            position = lastArcData.Position;
            rotation = lastArcData.Rotation;
        } else {
            // A null reference arc falls back to the full scan from the first arc.
            int arcIndex = this.GetArcDataIndexByDistance(ref distance, referenceArc);
            if (arcIndex >= 0) {
                ArcData arc = this.arcData[arcIndex];
                referenceArc = arc;

                position = arc.Position + (arc.Direction * distance);

                if (arc.Length != 0.0f && arcIndex < this.arcData.Count - 1) {
                    float slerpValue = distance / arc.Length;
                    ArcData nextArc = this.arcData[arcIndex + 1];

                    rotation = Quaternion.Slerp(arc.Rotation, nextArc.Rotation, slerpValue);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Walks from referenceArc to find where position projects onto the arc chain. It projects onto
    /// the current arc's direction, stepping back when the projection falls before the arc start
    /// and forward when it falls past its end. It returns the arc holding the projection, or null
    /// only when no reference arc is given, in which case projection is the input position.
    /// </summary>
    public ArcData GetPositionProjectionOnCurve(Vector3 position, ArcData referenceArc, out Vector3 projection, out Quaternion projectionRotation) {
        projection = position;
        projectionRotation = Quaternion.identity;

        if (referenceArc == null) {
            Diagnostics.LogWarning("[BezierCurve] GetPositionProjectionOnCurve: we need a reference arc to compute a position projection");
            return null;
        }

        ArcData arc = referenceArc;
        ArcData projArc = null;
        bool found = false;
        // firstIndex holds the arc just left, so a step straight back to it means the position
        // sits outside a corner that neither arc covers. Example: from arc 5 the walk steps back
        // to arc 4; if the projection there falls past its end, the next step would return to 5,
        // so the walk stops at the start of arc 5, the shared corner.
        int firstIndex = arc.Index; // to avoid cyclic behaviour
        float proj = 0.0f;
        while (!found) {
            Vector3 delta = position - arc.Position;
            proj = Vector3.Dot(arc.Direction, delta);

            if (proj >= 0.0f && proj < arc.Length) {
                projection = arc.Position + (arc.Direction * proj);
                found = true;
                break;
            } else if (proj < 0.0f) {
                int prevArcIndex = arc.Index - 1;
                if (prevArcIndex >= 0) {
                    // Returning to the arc just left stops at this arc's start, the corner it
                    // shares with that arc.
                    if (prevArcIndex == firstIndex) {
                        proj = 0.0f;
                        found = true;
                        break;
                    } else {
                        firstIndex = arc.Index;
                        arc = this.arcData[prevArcIndex];
                    }
                } else {
                    // Before the first arc, proj stays negative here and is clamped below, which
                    // puts the projection at the curve start.
                    arc = this.arcData[0];
                    found = true;
                    break;
                }
            } else {
                int nextArcIndex = arc.Index + 1;
                if (nextArcIndex < this.arcData.Count) {
                    if (nextArcIndex == firstIndex) {
                        arc = this.arcData[nextArcIndex];
                        proj = 0.0f;
                        found = true;
                        break;
                    } else {
                        firstIndex = arc.Index;
                        arc = this.arcData[nextArcIndex];
                    }
                } else {
                    // Past the last arc the walk stops on the zero-length closing arc with proj
                    // unclamped. The projection then continues beyond the end point along the last
                    // direction, and the rotation stays identity because the closing arc has no
                    // next arc.
                    arc = this.arcData[this.arcData.Count - 1];
                    found = true;
                    break;
                }
            }
        }

        if (found) {
            projArc = arc;

            // Only the first-arc stop can leave proj negative; every other stop has proj at 0 or
            // inside the arc.
            if (proj < 0.0f) {
                proj = 0.0f;
            }
            projection = projArc.Position + (projArc.Direction * proj);
            if (projArc.Length != 0.0f && projArc.Index < this.arcData.Count - 1) {
                float slerpValue = proj / projArc.Length;
                ArcData nextArc = this.arcData[projArc.Index + 1];

                projectionRotation = Quaternion.Slerp(projArc.Rotation, nextArc.Rotation, slerpValue);
            }
        }
        return projArc;
    }

    /// <summary> Return the number of arcs allowing the curve building. </summary>
    public virtual int GetArcsCount() {
        return this.arcData.Count;
    }

    /// <summary> Return the arc at the given index, or null if the index is out of range. </summary>
    public virtual ArcData GetArcByIndex(int arcIndex) {
        if (0 <= arcIndex && arcIndex < this.arcData.Count) {
            return this.arcData[arcIndex];
        }
        else return null;
    }

    /// <summary> Return the point at time = [0,1] but in local length </summary>
    /// <param name="localPercent"> position on the curve, in [0,1] </param>
    public Vector3 GetPointAtTime(float localPercent) {
        // Evaluates the curve whose degree is ControlPoints.Length - 1. localPercent is the Bezier
        // parameter, not a fraction of length, so equal steps in it give unequal arc lengths
        // wherever control points are unevenly spaced.
        return GetBezierPoint(this.ControlPoints.Length - 1, 0, localPercent);
    }
    #endregion

    #region Internal API
    /// <summary> Recursively compute the Bezier point by interpolating the control points pass after pass. </summary>
    /// <param name="lastIndex"> Last pass index </param>
    /// <param name="currentIndex"> Current cell index of current pass </param>
    /// <param name="time"> current passs percentage, must be in [0,1] </param>
    private Vector3 GetBezierPoint(int lastIndex, int currentIndex, float time) {
        // see formal definition for curve and polynoms ordering at http://en.wikipedia.org/wiki/File:Bezier_2_big.svg
        if (lastIndex == 0) {
            // At level 0 the result is a control point. Indexes reach at most lastIndex at the top
            // call, so they stay inside the array.
            return this.ControlPoints[currentIndex];
        } else {
            // Each level lerps two neighbouring results of the level below. Example with points
            // (0,0,0), (2,2,0) and (4,0,0) at time 0.5: the first pass gives (1,1,0) and (3,1,0),
            // the second gives (2,1,0). Shared sub-results are recomputed, so n points cost on the
            // order of 2^(n-1) calls per sample.
            Vector3 lastPass = GetBezierPoint(lastIndex - 1, currentIndex, time);
            Vector3 nextPass = GetBezierPoint(lastIndex - 1, currentIndex + 1, time);
            return new Vector3(
                (1 - time) * lastPass.x + time * nextPass.x,
                (1 - time) * lastPass.y + time * nextPass.y,
                (1 - time) * lastPass.z + time * nextPass.z
                );
        }
    }

    /// <summary>
    /// Improve the curve by taking into account the traversing conditions:
    /// - acceleration, braking and turns
    /// </summary>
    private void ImproveCurve() {
        // Length of all arcs before the current one, which places each arc on the acceleration and
        // braking ramps.
        float currentLength = 0.0f; // Current accumulated length of the arcs

        for (int i = 0; i < this.arcData.Count; i++) {
            ArcData data = this.arcData[i];
            float lengthCoef = data.Length / this.CurveLength;
            float acceleration = 0.0f;
            
            // Each arc's slowdown is the largest of the enabled ramps, each clamped to [0,
            // TimeCoefMaxByArc]. The acceleration ramp falls linearly from 1 at the curve start to
            // 0 at AccelerationDistance: with AccelerationDistance 10, an arc starting at 4 gets
            // 0.6 before the cap.
            if (this.manageAcceleration && currentLength < this.AccelerationDistance) {
                acceleration = Mathf.Clamp(1.0f - (currentLength / this.AccelerationDistance), 0.0f, this.TimeCoefMaxByArc);
            }
            
            if (this.manageBraking) {
                // Braking measures from the arc's start to the curve end, so the ramp is highest
                // on the last arcs.
                float currentBrakingLength = this.CurveLength - currentLength;
                if (currentBrakingLength < this.BrakingDistance) {
                    acceleration = Mathf.Max(acceleration, Mathf.Clamp(1.0f - (currentBrakingLength / this.BrakingDistance), 0.0f, this.TimeCoefMaxByArc));
                }
            }

            if (this.manageTurn) {
                // The turn slowdown is the arc's angle over the critical angle. The first arc's
                // default RelativeAngle of 1 counts as a one-degree turn.
                acceleration = Mathf.Max(acceleration, Mathf.Clamp(data.RelativeAngle / this.CriticalAbsAngle, 0.0f, this.TimeCoefMaxByArc));
            }
            
            // SpeedCoef starts at 1, so it ends at 1 minus the slowdown. A TimeCoefMaxByArc below
            // 1 keeps it positive for the division below; at 1 or more an arc can reach zero or a
            // negative speed factor.
            data.SpeedCoef -= acceleration;

            // Adds the extra time this arc costs over full speed, as a share of the whole curve.
            // Example: an arc holding 10% of the length at SpeedCoef 0.5 adds 0.1 / 0.5 - 0.1 =
            // 0.1.
            this.RequestedTimeCoef += (lengthCoef / data.SpeedCoef) - lengthCoef;
            currentLength += data.Length;
        }
    }

    /// <summary>
    /// Utilitary : return the index of the arc segment to which the passed-in "distance" value belongs, and make the distance local to this arc.
    /// </summary>
    private int GetArcDataIndexByDistance(ref float distance, ArcData referenceArc) {
        // An unbuilt curve returns -1, and callers check for a negative index before reading an
        // arc.
        if (this.arcData.Count == 0) {
            Diagnostics.LogWarning("[BezierCurve] GetArcDataByDistance: the curve is not built.");
            return -1;
        } else if (distance >= this.CurveLength) {
            return this.arcData.Count - 1;
        }

        if (referenceArc == null) {
            // Linear scan summing lengths. A zero-length arc can never be the first whose running
            // total exceeds distance, so it is never returned.
            float currentLength = 0.0f;
            for (int i = 0; i < this.arcData.Count; ++i) {
                currentLength += this.arcData[i].Length;

                if (distance < currentLength) {
                    distance = distance - (currentLength - this.arcData[i].Length);
                    return i;
                }
            }
        } else {
            bool found = false;
            ArcData arc = referenceArc;
            // Steps one arc back or forward using AccumulatedLength until an arc's range
            // [AccumulatedLength, AccumulatedLength + Length) holds the distance. It clamps to the
            // first or last arc when the walk runs off either end.
            while (!found) {
                if (distance >= arc.AccumulatedLength && distance < arc.AccumulatedLength + arc.Length) {
                    found = true;
                    break;
                } else if (distance < arc.AccumulatedLength) {
                    int prevIndex = arc.Index - 1;
                    if (prevIndex >= 0) {
                        arc = this.arcData[prevIndex];
                    }
                    else {
                        arc = this.arcData[0];
                        found = true;
                        break;
                    }
                } else {
                    int nextIndex = arc.Index + 1;
                    if (nextIndex < this.arcData.Count) {
                        arc = this.arcData[nextIndex];
                    } else {
                        arc = this.arcData[this.arcData.Count - 1];
                        found = true;
                        break;
                    }
                }
            }
            if (found) {
                distance = distance - arc.AccumulatedLength;
                return arc.Index;
            }
        }
        return this.arcData.Count - 1;
    }

    #endregion
    
    #region Sub Class
    /// <summary>
    /// Data built from the curve construction for a specific arc segment.
    /// </summary>
    [Serializable]
    public class ArcData : ICloneable {
        #region Member variables

        /// <summary>
        /// Rotation is set only for a non-zero direction. When two samples coincide, it keeps its
        /// default value rather than a look rotation.
        /// </summary>
        public ArcData(int index, Vector3 position, float length, float accumulatedLength, Vector3 direction, Vector3 previousUp) {
            this.Index = index;
            this.Position = position;
            this.Length = length;
            this.AccumulatedLength = accumulatedLength;

            if (direction.sqrMagnitude > float.Epsilon) {
                this.Rotation = Quaternion.LookRotation(direction, previousUp);
            }
            this.Direction = direction;
            this.RelativeAngle = 1.0f;
            this.SpeedCoef = 1.0f;
        }
    
        #endregion

        #region Properties

        /// <summary>
        /// Position of the arc in the arcData of the curve that built it. The neighbour walks step
        /// by this index, so an arc should only be handed back to the curve that produced it.
        /// </summary>
        public int Index { get; private set; }

        /// <summary> Position of this arc's starting control point </summary>
        public Vector3 Position { get; set; }

        /// <summary> Length of this arc. </summary>
        public float Length { get; private set; }

        /// <summary> Accumulated length of this arc. </summary>
        public float AccumulatedLength { get; private set; }

        /// <summary>
        /// Degrees between this arc's direction and the previous arc's, or 1 on the first arc.
        /// ImproveCurve divides it by CriticalAbsAngle.
        /// </summary>
        public float RelativeAngle { get; set; }

        /// <summary>
        /// Speed factor, 1 at full speed, lowered by ImproveCurve by the strongest of the
        /// acceleration, braking and turn slowdowns.
        /// </summary>
        public float SpeedCoef { get; set; }
        
        /// <summary> Rotation of this arc's starting control point </summary>
        public Quaternion Rotation { get; private set; }

        /// <summary>
        /// Unit vector from the arc's start toward its end, or zero when the two samples coincide.
        /// Queries scale it by the local distance.
        /// </summary>
        public Vector3 Direction { get; private set; }


        #endregion

        #region Public API

        public object Clone() {
            // All fields are values, so the clone is independent of the original.
            ArcData clone = (ArcData)this.MemberwiseClone();
            return clone;
        }

        #endregion

    }
    #endregion
}
}
