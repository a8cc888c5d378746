/*
 * Holds simulation properties ordered by name handle and looks one up by binary search, giving its
 * index or the complement of its insertion point.
 */
#region Namespaces
using System;
using Cyrotor;
using Cyrotor.Collections;
using Cyrotor.Unity;
using Cyrotor.Unity.Simulation;
#endregion

namespace Cyrotor.Unity.Simulation.Advanced
{
    using Diagnostics = Cyrotor.Diagnostics;

    public class FastList_SortedProperty : FastList<SimulationProperty>
    {
        public FastList_SortedProperty() : base(-1) {}

        public int BinarySearch(StaticString otherName)
        {
            int a = 0, b = this.count - 1, m = 0, c = 0;
            while (a <= b)
            {
                // assign middle
                m = (a + b) / 2;
                // Requires the first count entries to be sorted ascending by handle.
                c = this.Data[m].InternalPropertyName.Handle.CompareTo(otherName.Handle);
                if (c == 0)
                {
                    return m;
                }
                else if (c < 0)
                {
                    // search right
                    a = m + 1;
                }
                else
                {
                    // search left
                    b = m - 1;
                }
            }

            // On a miss, a is the insertion point, so ~a is negative: an empty list returns ~0 =
            // -1.
            return ~a; 
        }
    }
}
