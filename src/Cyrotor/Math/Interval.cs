/*
 * Holds a closed range of floats and compares ranges, treating both bounds as included in every
 * test.
 */
namespace Cyrotor.Math {
    
using System;
using UnityEngine;

#region Interval struct : base structure to object defining interval between two value
/// <summary> Simple structure implementing an interval of values </summary>
public struct Interval {
    #region Variables
    public float LowerBound;

    public float UpperBound;

    #endregion

    #region Constructor
    
    public Interval(float lowerBound, float upperBound) {
        this.LowerBound = lowerBound;
        this.UpperBound = upperBound;        
    }
    
    #endregion

    #region Properties

    public bool IsValid {
        get { 
            // Equal bounds are valid and hold one value. Reversed bounds are invalid, and the
            // comparisons below assert against them.
            return (this.LowerBound <= this.UpperBound);
        }
    }

    #endregion
    
    #region Methods

    /// <summary> Return true if a given value is within this interval </summary>
    public bool Contains(float value) {
        return (value >= this.LowerBound && value <= this.UpperBound);
    }

    /// <summary> Checks whether 2 intervals overlap </summary>
    /// <returns> true if intervals intersect </returns>
    public bool Intersect(Interval otherInterval) { 
        Diagnostics.Assert(this.IsValid && otherInterval.IsValid);
        
        // Touching ranges overlap: [1,2] and [2,3] intersect because neither strict test holds.
        if (this.UpperBound < otherInterval.LowerBound
            || this.LowerBound > otherInterval.UpperBound) {
            return false;
        }
        return true;
    }

    /// <summary> Return true if this interval's lower bound is greater than other interval's upper bound </summary>
    public bool IsGreaterThan(Interval otherInterval) {
        Diagnostics.Assert(this.IsValid && otherInterval.IsValid);
        // The test is strict, so [3,4] is not greater than [1,3].
        return (this.LowerBound > otherInterval.UpperBound);
    }

    /// <summary> Return true if this interval's upper bound is lower than other interval's lower bound </summary>
    public bool IsLowerThan(Interval otherInterval) {
        Diagnostics.Assert(this.IsValid && otherInterval.IsValid);
        return (this.UpperBound < otherInterval.LowerBound);
    }

    public override string ToString() {
        return string.Format("[{0},{1}]", this.LowerBound, this.UpperBound);
    }

    #endregion
}
#endregion
}
