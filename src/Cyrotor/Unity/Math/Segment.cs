/*
 * Value type for a line segment between two endpoints. Vector is recomputed on each access from
 * the current public fields and gives the offset from the first endpoint to the second.
 */
#region Using Directives

using System;
using UnityEngine;

#endregion Using Directives

namespace Cyrotor.Unity.Math
{
    
    public struct Segment
    {
        public UnityEngine.Vector2 ExtremityPoint1;
        public UnityEngine.Vector2 ExtremityPoint2;

        public Segment(UnityEngine.Vector2 extremityPoint1, UnityEngine.Vector2 extremityPoint2)
        {
            ExtremityPoint1 = extremityPoint1;
            ExtremityPoint2 = extremityPoint2;
        }

        public UnityEngine.Vector2 Vector { get { return ExtremityPoint2 - ExtremityPoint1; } }
    }
}
