/*
 * Models a circular sector around Center, bounded by two angles that are normalized into [0, 2π),
 * with a radius that may be positive infinity. Each angle setter also caches the unit direction
 * vector for that angle, and the radius setter caches its square. Contains can therefore reject
 * distant points by comparing squared lengths, and StartSegment and EndSegment can build the
 * bounding rays without trigonometry. All setters are private, so an instance never changes after
 * construction.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.Math
{
    public class Arc
    {
        /// <summary>
        /// The end angle.
        /// </summary>
        private float endAngleInRad;

        /// <summary>
        /// The normalized end vector.
        /// </summary>
        private Vector2 endVector;

        /// <summary>
        /// The radius.
        /// </summary>
        private float radius;

        /// <summary>
        /// Cached square of the radius, kept in step by the Radius setter so Contains can compare
        /// it with sqrMagnitude without taking a square root.
        /// </summary>
        private float squareRadius;

        /// <summary>
        /// The start angle.
        /// </summary>
        private float startAngleInRad;

        /// <summary>
        /// The normalized start vector.
        /// </summary>
        private Vector2 startVector;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Arc"/> class.
        /// </summary>
        /// <param name="center">
        /// The center.
        /// </param>
        /// <param name="startAngleInRad">
        /// The start angle.
        /// </param>
        /// <param name="endAngleInRad">
        /// The end angle.
        /// </param>
        /// <param name="radius">
        /// The radius.
        /// </param>
        public Arc(Vector2 center, float startAngleInRad, float endAngleInRad, float radius)
        {
            this.Center = center;
            // Assigning through the private setters normalizes each angle and refreshes the cached
            // vectors and squared radius; each setter touches only its own fields, so the order of
            // these assignments does not matter.
            this.EndAngleInRad = endAngleInRad;
            this.StartAngleInRad = startAngleInRad;
            this.Radius = radius;
        }

        #endregion Constructors

        #region Properties

        public float AngleInRad
        {
            // Uses the stored normalized angles, so an arc crossing zero gives a negative value,
            // e.g. start 5.5 and end 0.5 give -5.0.
            get { return this.endAngleInRad - this.startAngleInRad; }
        }

        public Vector2 Center { get; private set; }

        public float EndAngleInRad
        {
            get
            {
                return this.endAngleInRad;
            }

            private set
            {
                // Normalizes the angle before caching its direction, e.g. -π/2 becomes 3π/2, so it
                // matches the normalized Atan2 angle that Contains compares against.
                this.endAngleInRad = Helper.GetPositiveAngle(value);
                this.endVector = new Vector2(Mathf.Cos(this.endAngleInRad), Mathf.Sin(this.endAngleInRad));
            }
        }

        public Segment EndSegment
        {
            get
            {
                // Multiplying a direction by an infinite radius would give infinities, or NaN
                // where a component is zero, so the ray is instead stretched by float.MaxValue.
                if (float.IsPositiveInfinity(this.radius))
                {
                    return new Segment(this.Center, this.Center + this.endVector * float.MaxValue);
                }

                return new Segment(this.Center, this.Center + this.endVector * this.radius);
            }
        }

        public float Radius
        {
            get
            {
                return this.radius;
            }

            private set
            {
                this.radius = value;
                // An infinite radius gives an infinite square, so the distance test in Contains
                // never rejects a point.
                this.squareRadius = Mathf.Pow(this.radius, 2.0f);
            }
        }

        public float StartAngleInRad
        {
            get
            {
                return this.startAngleInRad;
            }

            private set
            {
                this.startAngleInRad = Helper.GetPositiveAngle(value);
                this.startVector = new Vector2(Mathf.Cos(this.startAngleInRad), Mathf.Sin(this.startAngleInRad));
            }
        }

        public Segment StartSegment
        {
            get
            {
                if (float.IsPositiveInfinity(this.radius))
                {
                    return new Segment(this.Center, this.Center + this.startVector * float.MaxValue);
                }

                return new Segment(this.Center, this.Center + this.startVector * this.radius);
            }
        }

        #endregion Properties

        #region Public Methods and Operators

        public bool Contains(Vector2 point)
        {
            // A point exactly at the center gives Atan2(0, 0) = 0, so it counts as inside only if
            // angle 0 falls within the range.
            Vector2 vector = point - this.Center;

            // Checking if it is in the circle.
            if (vector.sqrMagnitude > this.squareRadius)
            {
                return false;
            }

            // Getting the angle that leads to the point.
            float pointAngleInRad = Helper.GetPositiveAngle(Mathf.Atan2(vector.y, vector.x));

            // Checking if this angle is between the arc's Angles.
            if (this.StartAngleInRad <= this.EndAngleInRad)
            {
                // When the range does not wrap, both ends are inclusive, e.g. start 0.5 and end
                // 2.0 accept 1.0 and 2.0.
                return pointAngleInRad >= this.StartAngleInRad && pointAngleInRad <= this.EndAngleInRad;
            }

            // When the range wraps past zero, e.g. start 5.5 and end 0.5, the point is accepted at
            // or beyond the start or at or before the end, so 6.0 and 0.2 are inside but 3.0 is
            // not.
            return pointAngleInRad >= this.StartAngleInRad || pointAngleInRad <= this.EndAngleInRad;
        }

        #endregion Public Methods and Operators

        #region Public Methods and Operators

        public override string ToString()
        {
            return string.Format(
                "Arc: center={0} start angle={1} end angle={2} radius={3}.",
                this.Center,
                this.startAngleInRad,
                this.endAngleInRad,
                this.radius);
        }

        #endregion Public Methods and Operators
    }
}
