/*
 * Tests for the interval and Bézier path math: interval bound checks, sampling a curve into arcs
 * and querying it by travelled distance, walking from a reference arc, projecting points onto the
 * curve, slowing arcs at ramps and turns, and interpolated curves that pass through their control
 * points. Each curve must have BuildCurve called before it is queried, except GetPointAtTime,
 * which the test calls on a curve that was never built.
 */
using System.Linq;
using Cyrotor.Math;
using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class MathTests
    {
        /// <summary>
        /// A three-point straight line along x of length 4, and a three-point bend whose middle
        /// point is lifted to y = 2.
        /// </summary>
        private static readonly Vector3[] Straight = { new Vector3(0f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(4f, 0f, 0f) };
        private static readonly Vector3[] Bent = { new Vector3(0f, 0f, 0f), new Vector3(2f, 2f, 0f), new Vector3(4f, 0f, 0f) };

        /// <summary>
        /// Compares vectors by the length of their difference, with a tolerance of 1e-4, so float
        /// noise from sampling does not fail a test.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, string.Format("expected {0}, got {1}", expected, actual));
        }

        [Fact]
        public void IntervalsIncludeTheirBounds()
        {
            Interval interval = new Interval(1f, 2f);

            // Both bounds count as inside, so Contains is inclusive at each end.
            Assert.True(interval.Contains(1f) && interval.Contains(2f));
            Assert.False(interval.Contains(2.001f));
            // Intervals that only touch at 2 still intersect, while IsGreaterThan and IsLowerThan
            // below are strict: a shared bound makes them false.
            Assert.True(interval.Intersect(new Interval(2f, 3f)));
            Assert.False(interval.Intersect(new Interval(2.5f, 3f)));
            Assert.True(new Interval(3f, 4f).IsGreaterThan(interval));
            Assert.False(new Interval(2f, 4f).IsGreaterThan(interval));
            Assert.True(interval.IsLowerThan(new Interval(2.5f, 3f)));
            Assert.False(interval.IsLowerThan(new Interval(2f, 3f)));
            // An interval whose minimum is above its maximum is reported as invalid.
            Assert.False(new Interval(2f, 1f).IsValid);
        }

        [Fact]
        public void BezierCurveIsSampledIntoArcsAndQueriedByDistance()
        {
            BezierPathDetailed curve = new BezierPathDetailed(Straight, 0.25f, 0f, 1f);
            curve.BuildCurve();
            Vector3 position;
            Quaternion rotation;

            // The expected point at t = 0.5 equals the quadratic Bézier mix 0.25·(0,0) + 0.5·(2,2)
            // + 0.25·(4,0) = (2,1,0).
            Near(new Vector3(2f, 1f, 0f), new BezierPathDetailed(Bent, 0.25f, 0f, 1f).GetPointAtTime(0.5f));
            Assert.Equal(4f, curve.CurveLength, 4);
            Assert.Equal(5, curve.GetArcsCount());
            // Distance 1.5 along the straight line gives x = 1.5, and the rotation turns forward
            // (+z) onto the travel direction +x.
            Assert.True(curve.GetCurvePositionAndRotation(1.5f, out position, out rotation));
            Near(new Vector3(1.5f, 0f, 0f), position);
            Near(Vector3.right, rotation * Vector3.forward);
            // A distance past the length of 4 returns false but still sets the position to the end
            // point.
            Assert.False(curve.GetCurvePositionAndRotation(9f, out position, out rotation));
            Near(new Vector3(4f, 0f, 0f), position);
            Assert.False(curve.ImproveCurveEnabled);
            Assert.Equal(1f, curve.RequestedTimeCoef);

            // A step of 0.3 gives the same total length of 4 as a step of 0.25.
            BezierPathDetailed coarse = new BezierPathDetailed(Straight, 0.3f, 0f, 1f);
            coarse.BuildCurve();
            Assert.Equal(4f, coarse.CurveLength, 4);
        }

        [Fact]
        public void ReferenceArcWalkAndProjectionFindTheSameArcs()
        {
            BezierPathDetailed curve = new BezierPathDetailed(Straight, 0.25f, 0f, 1f);
            curve.BuildCurve();
            BezierPathDetailed.ArcData reference = curve.GetArcByIndex(3);
            Vector3 position;
            Vector3 projection;
            Quaternion rotation;

            // Starting from arc 3 with a distance of 0.5 moves the reference back to arc 0, so the
            // ref overload both reads and updates the arc.
            Assert.True(curve.GetCurvePositionAndRotation(0.5f, ref reference, out position, out rotation));
            Assert.Equal(0, reference.Index);
            Near(new Vector3(0.5f, 0f, 0f), position);

            // The point (2.5, 3) drops straight down onto the line at (2.5, 0), in arc 2.
            Assert.Equal(2, curve.GetPositionProjectionOnCurve(new Vector3(2.5f, 3f, 0f), reference, out projection, out rotation).Index);
            Near(new Vector3(2.5f, 0f, 0f), projection);
            // A point before the start is clamped to the first arc and the origin, even when the
            // search starts at arc 2.
            Assert.Equal(0, curve.GetPositionProjectionOnCurve(new Vector3(-1f, 1f, 0f), curve.GetArcByIndex(2), out projection, out rotation).Index);
            Near(Vector3.zero, projection);
            // With no reference arc, the method returns null and leaves the projection at the
            // input position.
            Assert.Null(curve.GetPositionProjectionOnCurve(new Vector3(1f, 1f, 0f), null, out projection, out rotation));
            Near(new Vector3(1f, 1f, 0f), projection);
            // Five arcs exist, so index 5 is out of range and gives null rather than throwing.
            Assert.Null(curve.GetArcByIndex(5));
        }

        [Fact]
        public void ImproveCurveSlowsRampsAndTurns()
        {
            // The last two arguments give the ramp-slowing case; the expected coefficients show
            // the two arcs at each end slowed to 0.5 while the middle arc stays at 1.
            BezierPathDetailed ramps = new BezierPathDetailed(Straight, 0.25f, 0f, 0.5f, 2f, 2f);
            ramps.BuildCurve();
            // With 90 as the third argument, each turn coefficient below is 1 minus a value over
            // 90.
            BezierPathDetailed turns = new BezierPathDetailed(Bent, 0.25f, 90f, 0.9f);
            turns.BuildCurve();

            // SpeedCoef is read for each of the five arcs in order, so the order of the expected
            // array matters.
            Assert.Equal(new[] { 0.5f, 0.5f, 1f, 0.5f, 0.5f }, new[] { 0, 1, 2, 3, 4 }.Select(i => ramps.GetArcByIndex(i).SpeedCoef));
            Assert.Equal(1.75f, ramps.RequestedTimeCoef, 4);
            Assert.Equal(1f - (1f / 90f), turns.GetArcByIndex(0).SpeedCoef, 4);
            Assert.Equal(1f - (28.0725f / 90f), turns.GetArcByIndex(2).SpeedCoef, 3);
            Assert.True(turns.RequestedTimeCoef > 1f);
        }

        [Fact]
        public void InterpolatedCurvePassesThroughEveryControlPoint()
        {
            // Two segments of 10 units meeting at a right angle at (10, 0).
            BezierPathDetailedInterpolation curve = new BezierPathDetailedInterpolation(new[] { Vector3.zero, new Vector3(10f, 0f, 0f), new Vector3(10f, 10f, 0f) }, 0.25f, 0f, 1f);
            curve.BuildCurve();
            BezierPathDetailed.ArcData reference = null;
            Vector3 position;
            Quaternion rotation;

            // The test expects ten arcs, and arc 5 sits exactly on the middle control point.
            Assert.Equal(10, curve.GetArcsCount());
            Near(new Vector3(10f, 0f, 0f), curve.GetArcByIndex(5).Position);
            // Past the end, this overload returns false and leaves the position at the origin,
            // while the ref overload below with a null reference gives the last control point.
            Assert.False(curve.GetCurvePositionAndRotation(curve.CurveLength + 1f, out position, out rotation));
            Near(Vector3.zero, position);
            curve.GetCurvePositionAndRotation(curve.CurveLength + 1f, ref reference, out position, out rotation);
            Near(new Vector3(10f, 10f, 0f), position);
            // The distance stored on arc 4 maps back to the middle control point, and both
            // overloads accept it as inside the curve.
            float junction = curve.GetArcByIndex(4).AccumulatedLength;
            Assert.True(curve.GetCurvePositionAndRotation(junction, out position, out rotation));
            Near(new Vector3(10f, 0f, 0f), position);
            reference = null;
            Assert.True(curve.GetCurvePositionAndRotation(junction, ref reference, out position, out rotation));
        }

        [Fact]
        public void CurveNeedsTwoControlPoints()
        {
            // A single control point cannot form a curve, so building it yields no arcs and a
            // length of 0.
            BezierPathDetailed curve = new BezierPathDetailed(new[] { Vector3.one }, 0.25f, 0f, 1f);
            curve.BuildCurve();

            Assert.Equal(0, curve.GetArcsCount());
            Assert.Equal(0f, curve.CurveLength);
        }
    }
}
