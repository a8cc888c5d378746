#region Using Directives

using System;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

#endregion Using Directives

namespace Cyrotor.Unity.Math
{
    /// <summary>
    /// A class of commons math methods that heavily uses shortcuts for hex computation.
    /// </summary>
    public static class Helper
    {
        #region Constants

        public const float TwoPi = 2*Mathf.PI;

        #endregion Constants

        #region Public Methods and Operators

        /// <summary>Calculates the determinant of two vectors. Determinant(V1,V2) = V1 x V2.</summary>
        /// <param name="vector1"></param>
        /// <param name="vector2"></param>
        /// <returns>
        /// <para>1. if the determinant is less than 0, V1 is before V2.</para>
        /// <para>2. If the determinant is greater than 0, V2 is before V1.</para>
        /// <para>3. Otherwise, V1 and V2 are parallels.</para>
        /// </returns>
        public static float Determinant(Vector2 vector1, Vector2 vector2)
        {
            return vector1.x*vector2.y - vector1.y*vector2.x;
        }

        public static void GetAngleExtremities(float[] angles, out float minValueExtremity, out float maxValueExtremity)
        {
            if (angles == null || angles.Length == 0)
            {
                throw new ArgumentException("angles must be a valid array of angles.", "angles");
            }

            float extremity1 = angles[0];
            float extremity2 = angles[0];
            float maximumDiff = 0.0f;

            //  Bruteforcing angles extremities to find two angles with the biggest angular difference.
            for (int i = 0; i < angles.Length; i++)
            {
                for (int j = i + 1; j < angles.Length; j++)
                {
                    float diff = Mathf.Abs(Mathf.DeltaAngle(angles[i]*Mathf.Rad2Deg, angles[j]*Mathf.Rad2Deg));

                    if (diff > maximumDiff)
                    {
                        maximumDiff = diff;
                        extremity1 = angles[i];
                        extremity2 = angles[j];
                    }
                }
            }

            minValueExtremity = Mathf.Min(extremity1, extremity2);
            maxValueExtremity = Mathf.Max(extremity1, extremity2);
        }

        public static float GetPositiveAngle(float angleInRad)
        {
            int floorCoefficient = Mathf.FloorToInt(angleInRad/TwoPi);
            return angleInRad - (floorCoefficient*TwoPi);
        }

        /// <summary>
        /// Determines whether the angle is comprised between two angles, each expressed in radian.
        /// </summary>
        /// <param name="extremity1">The first angle.</param>
        /// <param name="extremity2">The second angle.</param>
        /// <param name="angle">The angle whose belonging we wish to test.</param>
        /// <returns><c>true</c> if the specified angle is comprised within both others; otherwise, <c>false</c>.</returns>
        public static bool IsAngleBewteen(float extremity1, float extremity2, float angle)
        {
            float bigAngleDiff = Mathf.Abs(Mathf.DeltaAngle(extremity1*Mathf.Rad2Deg, extremity2*Mathf.Rad2Deg));
            float a1 = Mathf.Abs(Mathf.DeltaAngle(angle*Mathf.Rad2Deg, extremity1*Mathf.Rad2Deg));
            float a2 = Mathf.Abs(Mathf.DeltaAngle(angle*Mathf.Rad2Deg, extremity2*Mathf.Rad2Deg));
            return (a1 <= bigAngleDiff && a2 <= bigAngleDiff);
        }

        /// <summary>
        /// Determines whether the specified hexagon intersects the specified arc.
        /// </summary>
        /// <param name="arc">The arc.</param>
        /// <param name="hexagonCenter">The hexagon center.</param>
        /// <returns><c>true</c> if both polygons intersect together; otherwise, <c>false</c>.</returns>
        /// <remarks>
        /// This algorithm is two-way. It tests arc extremities againt hexagon and if no conclusion can be established,
        /// it tests hexagon vertexes against arc.
        /// That way, it solves the problems with perfect intersections and a hexagon in the middle of a circle.
        /// </remarks>
        public static bool IsHexagonIntersectArc(Arc arc, Vector2 hexagonCenter)
        {
            if (IsHexagonIntersectSegment(hexagonCenter, arc.StartSegment)
                    || IsHexagonIntersectSegment(hexagonCenter, arc.EndSegment))
            {
                return true;
            }

            for (int index = 0; index < Hexagon.One.Points.Length; index++)
            {
                Vector2 point = hexagonCenter + Hexagon.One.Points[index];
                if (arc.Contains(point))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsHexagonIntersectLine(Vector2 hexagonCenter, Segment lineSegment)
        {
            // First line vertex
            Vector2 lineFirstPoint = lineSegment.ExtremityPoint1;

            // Computing line's vector.
            Vector2 lineVector = lineSegment.Vector;

            Vector2 vertexVector = hexagonCenter + Hexagon.One.Points[0] - lineFirstPoint;

            float detValue = Determinant(lineVector, vertexVector);
            int prevDetSign = detValue > 0 ? 1 : detValue < 0 ? -1 : 0;

            if (prevDetSign == 0)
            {
                return true;
            }

            for (int detIndex = 1; detIndex < Hexagon.One.Points.Length; detIndex++)
            {
                vertexVector = hexagonCenter + Hexagon.One.Points[detIndex] - lineFirstPoint;
                detValue = Determinant(lineVector, vertexVector);
                int detSign = detValue > 0 ? 1 : detValue < 0 ? -1 : 0;

                if (detSign == 0 || detSign != prevDetSign)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsHexagonIntersectSegment(Vector2 hexagonCenter, Segment segment)
        {
            float tE = 0.0f; // start of edge
            float tL = 1.0f; // end of edge
            Vector2 segmentVector = segment.Vector; // ray direction

            // For each edge
            for (int edgeIndex = 0; edgeIndex < Hexagon.One.Points.Length; edgeIndex++)
            {
                int nextEdgeIndex = (edgeIndex + 1)%Hexagon.One.Points.Length;
                Vector2 edgeExtremity = hexagonCenter + Hexagon.One.Points[edgeIndex];

                // Currrent edge vector
                Vector2 edgeVector = Hexagon.One.Points[nextEdgeIndex] - Hexagon.One.Points[edgeIndex];

                //Distance between the edge extremity and the segment first extremity
                Vector2 extremitiesVector = segment.ExtremityPoint1 - edgeExtremity;

                // Computing the numerator and the denominator
                float n = Determinant(edgeVector, extremitiesVector);
                float d = -Determinant(edgeVector, segmentVector);

                // if denomiator is 0, then ray is parallel to current edge
                if (Mathf.Abs(d) < 1e-8f)
                {
                    // parallel outside
                    if (n < 0.0f)
                    {
                        return false;
                    }
                }
                else
                {
                    // ray goes towards (tE or tL) intersection
                    float t = n/d;
                    if (d < 0.0f)
                    {
                        // segment goes home to foreign boundaries
                        if (t > tE)
                        {
                            tE = t; 
                            if (tE > tL) // ray enters home after leaving foreign
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // segment goes to other boundaries (leave current home)
                        if (t < tL)
                        {
                            tL = t; 
                            if (tL < tE) // ray leaves current home before start of segment
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Otherwise ray intersects when: tE < tL and 0 <= tE <= 1
            return true;
        }
        #endregion Public Methods and Operators
    }
}
