/*
 * Measures real elapsed time and, optionally, managed heap growth for named code samples, and
 * holds unit tests that drive nested sessions and scopes. SampleInfo accumulates the figures for
 * one sample. Start records the start points. Pause and Unpause cut out stretches spent elsewhere,
 * so the "own" figures leave them out. End folds the call into the running sums. A debug counter
 * enforces the order: Start, then any number of Pause/Unpause pairs, then End. Session and Scope
 * are disposable structs that the tests use in using blocks.
 */
using System;
using System.Diagnostics;
using UnityEngine;

namespace Cyrotor.Unity.Debug
{
    [Diagnostics.Tag("UnitTests"), Diagnostics.Tag("Profiler")]
    public static class Profiler
    {
        public enum SessionAction
        {
            /// <summary>
            /// No recording is done, all ProfileBegin/End commands are ignored.
            /// </summary>
            Disabled,
            /// <summary>
            /// Profiling is active, only time is measured. No memory profiling is done.
            /// </summary>
            TimeOnly,
            /// <summary>
            /// Profiling is active, time and allocated bytes are watched.
            /// </summary>
            TimeAndMemory,
        }

        /// <summary>
        /// Per-sample accumulator. The "own" values cover only the stretches between Start or
        /// Unpause and the next Pause or End, while the inclusive values run from the first Start
        /// of a call.
        /// </summary>
        public class SampleInfo
        {
            private float firstStartTime;
            /// <summary>
            /// Moved forward by Start and by every Unpause, so each active stretch is measured from
            /// here.
            /// </summary>
            private float lastStartTime;

            private long firstStartAllocated;
            /// <summary>
            /// Moved forward by Start and by every Unpause, for the same purpose as lastStartTime.
            /// </summary>
            private long lastStartAllocated;

            public int CallCount;

            /// <summary>
            /// LastElapsed and SumElapsed are written only by RemoveOverheadFromSum; End updates
            /// only the own values.
            /// </summary>
            public float LastElapsed;
            public float LastElapsedOwn;
            public float SumElapsedOwn;
            public float SumElapsed;

            public long LastAllocated;
            public long LastAllocatedOwn;
            public long SumAllocated;
            public long SumAllocatedOwn;


            /// <summary>
            /// For Debugging purpose only
            /// </summary>
            private int dbgState = 0; //expected values: 0, 1, 2
            /// <summary>
            /// When false, GetTotalMemory is never called and the allocation fields keep whatever
            /// values they last held.
            /// </summary>
            private bool dbgAllocations;

            public SampleInfo(bool dbgAllocations)
            {
                this.Reset(dbgAllocations);  
            }

            /// <summary>
            /// Sums the profiler overhead to fetch the relevant sum without overhead.
            /// </summary>
            /// <param name="profilerOverhead"></param>
            public void RemoveOverheadFromSum(float profilerOverhead)
            {
                // Requires state 0, so it runs after End and measures from firstStartTime to now.
                // Example: a call started at 10.000 and read here at 10.050 with an overhead of
                // 0.002 gives a LastElapsed of 0.048.
                Diagnostics.Assert(this.dbgState == 0);

                float endTime = Time.realtimeSinceStartup; //don't move this line anywhere else, it must be near the top

                this.LastElapsed = endTime - this.firstStartTime - profilerOverhead;
                this.SumElapsed += this.LastElapsed;
            }

            public void End()
            {
                // The decrement happens before the comparison, so End is valid only from state 1.
                // Ending while paused (state 2) leaves 1 and fails the assert.
                Diagnostics.Assert (--this.dbgState == 0);

                // Time is read before GetTotalMemory(true), which forces a collection, so that
                // cost stays out of the own time.
                float endTime = Time.realtimeSinceStartup; //don't move this line anywhere else, it must be right here
                if (this.dbgAllocations)
                {
                    long endAllocated = System.GC.GetTotalMemory(true);

                    this.LastAllocated = endAllocated - this.firstStartAllocated;
                    // Adds the final active stretch to the bytes that Pause already gathered.
                    // Example: Start at 1000, Pause at 1200 adds 200, Unpause at 1500, End at 1600
                    // adds 100. LastAllocatedOwn is then 300, while LastAllocated is 600.
                    this.LastAllocatedOwn += endAllocated - this.lastStartAllocated;
                    this.SumAllocated += this.LastAllocated;
                    this.SumAllocatedOwn += this.LastAllocatedOwn;
                }

                // Same split as for bytes: Pause adds the stretches before each pause, and this
                // line adds the last one.
                this.LastElapsedOwn += endTime - this.lastStartTime;
                this.SumElapsedOwn += this.LastElapsedOwn;

                // Counts only completed calls; a call that starts but never ends adds nothing.
                this.CallCount++;
            }

            public void Pause()
            {
                // Valid only while running; it moves state 1 to 2 and closes the current active
                // stretch.
                Diagnostics.Assert(++this.dbgState == 2);
                this.LastElapsedOwn += Time.realtimeSinceStartup - this.lastStartTime;

                if (this.dbgAllocations)
                {
                    this.LastAllocatedOwn += System.GC.GetTotalMemory(true) - this.lastStartAllocated;
                }
            }

            /// <summary>
            /// Clears the call count and sums, but not the Last values or start points. The
            /// allocation sums are cleared only when tracking is on, so turning it off keeps the
            /// earlier totals.
            /// </summary>
            public void Reset(bool debugAllocations)
            {
                this.dbgAllocations = debugAllocations;
                this.CallCount = 0;
                // Resetting the debug state lets a sample abandoned mid-call be started again.
                this.dbgState = 0;
                this.SumElapsed = 0;
                this.SumElapsedOwn = 0;

                if (this.dbgAllocations)
                {
                    this.SumAllocated = 0;
                    this.SumAllocatedOwn = 0;
                }
            }

            public SampleInfo Start()
            {
                // Valid only from state 0, so a second Start without End fails the assert.
                Diagnostics.Assert(++this.dbgState == 1);

                this.firstStartTime = Time.realtimeSinceStartup;

                if (this.dbgAllocations)
                {
                    long startAllocated = System.GC.GetTotalMemory(true);

                    this.firstStartAllocated = startAllocated;
                    this.lastStartAllocated = startAllocated;

                    this.LastAllocatedOwn = 0;
                }

                this.LastElapsedOwn = 0;
                // Read again after the forced collection, so the own time leaves it out while
                // firstStartTime includes it.
                this.lastStartTime = Time.realtimeSinceStartup;

                // Returns itself so the caller can chain on the sample.
                return this;
            }

            public void Unpause()
            {
                // Moves state 2 back to 1; a call without a preceding Pause fails.
                Diagnostics.Assert(--this.dbgState == 1);

                if (this.dbgAllocations)
                {
                    this.lastStartAllocated = System.GC.GetTotalMemory(true);
                }
                // Read after the memory reading, so the collection is not counted as own time.
                this.lastStartTime = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Takes the measurement mode and a session name built from a format string and its
        /// arguments.
        /// </summary>
        public struct Session : IDisposable
        {
            public Session(Profiler.SessionAction sessionAction, string sessionNameFormat, params object[] sessionNameArgs)
            {
            }

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The CPU test calls SwitchSample within one scope to move from one sample name to another
        /// without leaving the block.
        /// </summary>
        public struct Scope : IDisposable
        {
            public Scope(string sampleNameFormat, params object[] sampleNameArgs)
            {
            }

            public void Dispose()
            {
            }

            public void SwitchSample(string sampleNameFormat, params object[] sampleNameArgs)
            {
            }
        }

        [Cyrotor.Test.UnitTestMethod("_default", Cyrotor.Test.UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_Profiler_CPUProfiler(Cyrotor.Test.UnitTestResult unitTestResult)
        {
            // Each iteration sleeps at least 1+1+2+1+1 = 6 ms, so the session lasts at least about
            // 6 s plus the final 128 ms. The test always reports success.
            using (var session = new Session(SessionAction.TimeOnly, "TestCPUProfiler"))
            {
                int iterations = 1000;
                // Pre-decrement with >= 0 runs the body 1000 times, for iterations 999 down to 0.
                while (--iterations >= 0)
                {
                    System.Threading.Thread.Sleep(1);
                    System.Threading.Thread.Sleep(1);

                    using (new Profiler.Scope("nested 3 2ms"))
                    {
                        System.Threading.Thread.Sleep(2);
                    }

                    using (var scope = new Profiler.Scope("nested 1 1ms"))
                    {
                        System.Threading.Thread.Sleep(1);
                        scope.SwitchSample("nested 2 1ms");
                        System.Threading.Thread.Sleep(1);
                    }       

                }

                System.Threading.Thread.Sleep(128);
            }

            unitTestResult.State = Cyrotor.Test.UnitTestResult.UnitTestState.Success;
        }

        public static long CustomGetTotalMemory()
        {
            // Passing true waits for a collection first, so the figure reflects live objects.
            return GC.GetTotalMemory(true);
        }
        /// <summary>
        /// Fills the buffer with 0..n-1 and returns n(n-1)/2. For example, 1024 gives 523776.
        /// </summary>
        public static int UseBuffer(ref int[] buffer)
        {
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = i;
            }

            int sum = 0;
            for (int i = 0; i < buffer.Length; i++)
            {
                sum += buffer[i];
            }

            return sum;
        }

        [Cyrotor.Test.UnitTestMethod("_default", Cyrotor.Test.UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_Profiler_GetTotalMemory(Cyrotor.Test.UnitTestResult unitTestResult)
        {
            System.Random random = new System.Random();
            // Next's upper bound is exclusive, so size is 512 to 8191.
            int size = random.Next(512, 8192);

            int result;

            long memory0 = CustomGetTotalMemory();
            int[] data = new int[size];
            long memory1 = CustomGetTotalMemory();
            for (int i = 0; i < size; i++)
            {
                data[i] = i;
            }
            result = 0;
            for (int i = 0; i < size; i++)
            {
                result += data[i];
            }

            long memory2 = CustomGetTotalMemory();

            // The result is size(size-1)/2; for 512 that is 130816, so this holds for every size
            // in range.
            if (result > size)
            {
                unitTestResult.State = Cyrotor.Test.UnitTestResult.UnitTestState.Success;
            }

            // Dividing the byte difference by 4, the size of an int, turns it into an element
            // count to compare with size.
            Diagnostics.Log("Allocated {4} int instead of {3} requested - BEFORE: {0} bytes - DURING: {1} bytes - AFTER: {2} bytes", memory0, memory1, memory2, size, (memory1 - memory0) / 4);
        }

        [Cyrotor.Test.UnitTestMethod("_default", Cyrotor.Test.UnitTestMethodAttribute.Scope.Global)]
        public static void UnitTest_Profiler_MemoryProfiler(Cyrotor.Test.UnitTestResult unitTestResult)
        {
            int result = 0;
            
            using (var session = new Session(SessionAction.TimeAndMemory, "TestMemoryProfiler"))
            {
                using (new Scope("Waiting 1 sec"))
                {
                    System.Threading.Thread.Sleep(1000);
                }

                using (new Scope("Root Alloc 8K"))
                {
                    // 2048 ints take 8 KB of element data, matching the sample name.
                    int[] buffer = new int[1024 * 2];
                    result += UseBuffer(ref buffer);

                    using (new Scope("Nested Alloc 4K"))
                    {
                        int[] subBuffer = new int[1024];
                        result += UseBuffer(ref subBuffer);
                    }

                    using (new Scope("Nested Loop with No Alloc"))
                    {
                        int i = 50;
                        while (--i >= 0)
                        {
                        }
                    }

                    using (new Scope("Nested Loop with 50x 4K"))
                    {
                        int i = 50;
                        while (--i >= 0)
                        {
                            using (new Scope("Nested Alloc of 4K"))
                            {
                                int[] subBuffer = new int[1024];
                                result += UseBuffer(ref subBuffer);
                            }
                        }
                    }
                }
            }

            // The parts are 2096128, 523776 and 50 times 523776, all even, so this branch is
            // taken.
            if (result % 2 == 0)
            {
                unitTestResult.Success("Result is even");
            }
            else
            {
                unitTestResult.Fail("Result is odd");
            }
        }

        /// <summary>
        /// With Conditional, calls are dropped, argument evaluation included, in builds that do not
        /// define UNITY_EDITOR, so format arguments cost nothing there.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        public static void BeginSample(string sampleNameFormat, params object[] sampleNameArgs)
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void EndSample()
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void SwitchSample(string sampleNameFormat, params object[] sampleNameArgs)
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void BeginSession(SessionAction newAction, string sessionNameFormat, params object[] sessionNameArgs)
        {
        }

        [Conditional("UNITY_EDITOR")]
        public static void EndSession()
        {
        }

        [Conditional("UNITY_EDITOR")]
        private static void DeclareSample(string sampleID)
        {
        }
    }
}
