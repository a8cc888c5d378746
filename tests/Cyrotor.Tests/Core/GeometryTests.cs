/*
 * Checks the hexagon grid and the 2D geometry helpers. It covers hexagon corners and cell
 * positions, intersection of the unit hexagon at the origin with segments, lines and arcs, arc
 * containment, and angle ranges that wrap through zero.
 */
using System;
using Cyrotor.Unity.Math;
using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class GeometryTests
    {
        private const float HalfPi = Mathf.PI / 2f;

        /// <summary>
        /// Compares within 1e-4 in length, because the positions come from square roots and
        /// trigonometry.
        /// </summary>
        private static void Near(Vector2 expected, Vector2 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, string.Format("expected {0}, got {1}", expected, actual));
        }

        [Fact]
        public void HexagonGridPlacesOddRowsHalfACellRight()
        {
            // A hexagon with corners 1 from its centre has apothem √3 / 2 ≈ 0.866; its corners
            // (apothem, 0.5) and (0, 1) put a corner at the top.
            float apothem = Mathf.Sqrt(3f) / 2f;

            Assert.Equal(apothem, Hexagon.One.Apothem, 5);
            Near(new Vector2(apothem, 0.5f), Hexagon.One.Points[0]);
            Near(new Vector2(0f, 1f), Hexagon.One.Points[1]);
            // Cells are two apothems wide and rows 1.5 apart, with odd rows one apothem right.
            // Cell (2, 2) is at x = apothem + 2 × 2 apothem = 5 apothem and y = 1 + 2 × 1.5 = 4.
            Near(new Vector2(apothem, 1f), Hexagon.GetGeometryPosition(0, 0));
            Near(new Vector2(2f * apothem, 2.5f), Hexagon.GetGeometryPosition(1, 0));
            Near(new Vector2(5f * apothem, 4f), Hexagon.GetGeometryPosition(2, 2));
        }

        /// <summary>
        /// The hexagon spans x -0.866 to 0.866. A segment wholly inside counts, ones at -3 to -1 or
        /// 2 to 3 miss, and a vertical at x 1 passes outside while one at 0.5 crosses.
        /// </summary>
        [Theory]
        [InlineData(-2f, 0f, 2f, 0f, true)]
        [InlineData(-0.1f, 0f, 0.1f, 0f, true)]
        [InlineData(-3f, 0f, -1f, 0f, false)]
        [InlineData(2f, 0f, 3f, 0f, false)]
        [InlineData(1f, -2f, 1f, 2f, false)]
        [InlineData(0.5f, -2f, 0.5f, 2f, true)]
        public void HexagonIntersectsSegmentsThatReachIt(float x1, float y1, float x2, float y2, bool expected)
        {
            Segment segment = new Segment(new Vector2(x1, y1), new Vector2(x2, y2));

            Assert.Equal(expected, Helper.IsHexagonIntersectSegment(Vector2.zero, segment));
        }

        [Fact]
        public void HexagonIntersectsLinesThatSplitItsVertices()
        {
            // A line is unbounded, so one drawn from x 5 at y 0.99 still cuts below the top corner
            // at y 1, while y 1.01 passes above it.
            Assert.True(Helper.IsHexagonIntersectLine(Vector2.zero, new Segment(new Vector2(5f, 0.99f), new Vector2(6f, 0.99f))));
            Assert.False(Helper.IsHexagonIntersectLine(Vector2.zero, new Segment(new Vector2(5f, 1.01f), new Vector2(6f, 1.01f))));
        }

        [Fact]
        public void ArcHoldsPointsInsideItsRadiusAndAngles()
        {
            Arc arc = new Arc(Vector2.zero, 0f, HalfPi, 5f);

            // (1, 1) lies at 45 degrees, √2 from the centre. (-1, 1) is outside the quarter turn,
            // and (4, 4), about 5.66 away, is beyond the radius 5.
            Assert.True(arc.Contains(new Vector2(1f, 1f)));
            Assert.False(arc.Contains(new Vector2(-1f, 1f)));
            Assert.False(arc.Contains(new Vector2(4f, 4f)));
            Assert.True(new Arc(Vector2.zero, -0.5f, 0.5f, 5f).Contains(new Vector2(1f, 0.1f)));
            Near(new Vector2(0f, 5f), arc.EndSegment.ExtremityPoint2);
            // A start angle below zero is raised by a full turn, here to 0.1; an infinite radius
            // leaves the start segment's x at float.MaxValue.
            Assert.Equal(0.1f, new Arc(Vector2.zero, 0.1f - Helper.TwoPi, 1f, 1f).StartAngleInRad, 4);
            Assert.Equal(float.MaxValue, new Arc(Vector2.zero, 0f, 1f, float.PositiveInfinity).StartSegment.Vector.x);
        }

        [Fact]
        public void HexagonIntersectsAnArcByItsSidesOrItsVertices()
        {
            Arc arc = new Arc(Vector2.zero, 0f, HalfPi, 5f);

            // A hexagon at (0, 3) sits on the arc's end edge and one at (2, 2) inside it; (-3, -3)
            // is behind the centre and (10, 10) beyond the radius.
            Assert.True(Helper.IsHexagonIntersectArc(arc, new Vector2(0f, 3f)));
            Assert.True(Helper.IsHexagonIntersectArc(arc, new Vector2(2f, 2f)));
            Assert.False(Helper.IsHexagonIntersectArc(arc, new Vector2(-3f, -3f)));
            Assert.False(Helper.IsHexagonIntersectArc(arc, new Vector2(10f, 10f)));
        }

        [Fact]
        public void AngleHelpersWorkAcrossTheZeroAngle()
        {
            float minimum;
            float maximum;
            Helper.GetAngleExtremities(new[] { 1f, 0.1f, 3f }, out minimum, out maximum);
            Assert.Equal(0.1f, minimum);
            Assert.Equal(3f, maximum);
            // Angles straddling zero give 0.5 and 6, not 0.1 and 6; an empty array throws.
            Helper.GetAngleExtremities(new[] { 6f, 0.1f, 0.5f }, out minimum, out maximum);
            Assert.Equal(0.5f, minimum);
            Assert.Equal(6f, maximum);
            Assert.Throws<ArgumentException>(() => Helper.GetAngleExtremities(new float[0], out minimum, out maximum));

            Assert.True(Helper.IsAngleBewteen(0f, HalfPi, 1f));
            Assert.False(Helper.IsAngleBewteen(0f, HalfPi, 2f));
            // The range from 6 to 0.3 wraps past a full turn, so 0.1 is inside it.
            Assert.True(Helper.IsAngleBewteen(6f, 0.3f, 0.1f));
            // -π/2 becomes 3π/2 by adding a full turn; the determinant of the x and y unit vectors
            // is 1.
            Assert.Equal(3f * HalfPi, Helper.GetPositiveAngle(-HalfPi), 4);
            Assert.Equal(1f, Helper.Determinant(Vector2.right, Vector2.up));
        }
    }
}
