/*
 * Tests for the worker thread wrapper and the concurrent queue. Each worker is started, then
 * polled until it ends; the tests check its name and parameter, that a thrown exception is kept in
 * ExceptionsHandled until it is logged, that Abort and Dispose stop a sleeping worker, and that
 * constructor argument checks throw without leaving a finalizer that fails. The queue test fills
 * the queue from four threads and checks the count and the sum of what comes out.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;
using WorkerThread = Cyrotor.Threading.Thread;

namespace Cyrotor.Tests.Core
{
    public class ThreadingTests
    {
        /// <summary>
        /// Waits up to 500 × 10 ms = 5 s for the worker to finish, then fails if it is still alive.
        /// </summary>
        private static void Join(WorkerThread worker)
        {
            for (int i = 0; i < 500 && worker.IsAlive; i++)
            {
                System.Threading.Thread.Sleep(10);
            }
            Assert.False(worker.IsAlive);
        }

        [Fact]
        public void WorkerRunsUnderItsNameWithTheGivenParameter()
        {
            string seenName = null;
            object seenParameter = null;
            WorkerThread worker = new WorkerThread((StaticString)"Worker", parameter =>
            {
                // Inside the worker, the system thread carries the name given to the wrapper.
                seenName = System.Threading.Thread.CurrentThread.Name;
                seenParameter = parameter;
            });

            worker.Start(42);
            Join(worker);

            Assert.Equal("Worker", seenName);
            Assert.Equal(42, seenParameter);
            Assert.Empty(worker.ExceptionsHandled);
            // A plain System.Threading.Thread that no wrapper created gives an id of 0.
            Assert.Equal(0, WorkerThread.GetThreadId(new System.Threading.Thread(() => { })));
        }

        [Fact]
        public void WorkerKeepsItsExceptionUntilLogged()
        {
            WorkerThread worker = new WorkerThread((StaticString)"Failing", () => { throw new InvalidOperationException("boom"); }, 0);

            worker.Start();
            Join(worker);

            // The exception thrown inside the worker is caught and kept rather than ending the
            // test process.
            Assert.Equal("boom", Assert.Single(worker.ExceptionsHandled).Message);
            worker.LogHandledExceptions();
            // Logging the kept exceptions also clears the list.
            Assert.Empty(worker.ExceptionsHandled);
        }

        [Fact]
        public void AbortEndsARunningWorkerAndKeepsNothing()
        {
            ManualResetEvent started = new ManualResetEvent(false);
            WorkerThread worker = new WorkerThread((StaticString)"Sleeper", () =>
            {
                started.Set();
                System.Threading.Thread.Sleep(60000);
            });

            worker.Start();
            // Waiting for the started signal ensures Abort hits the worker during its sleep and
            // not before it runs.
            Assert.True(started.WaitOne(5000));
            worker.Abort();
            Join(worker);

            // An abort is not recorded as a handled exception.
            Assert.Empty(worker.ExceptionsHandled);
        }

        [Fact]
        public void DisposeAbortsALiveWorker()
        {
            ManualResetEvent started = new ManualResetEvent(false);
            ManualResetEvent ended = new ManualResetEvent(false);
            WorkerThread worker = new WorkerThread((StaticString)"Disposed", parameter =>
            {
                try
                {
                    started.Set();
                    System.Threading.Thread.Sleep(60000);
                }
                finally
                {
                    // The finally block runs when the thread is aborted, so the ended signal
                    // proves that Dispose stopped the sleep.
                    ended.Set();
                }
            }, 0);
            worker.Start();
            Assert.True(started.WaitOne(5000));

            worker.Dispose();

            Assert.True(ended.WaitOne(5000));
        }

        [Fact]
        public void ARefusedArgumentLeavesNothingForTheFinalizerToFail()
        {
            Assert.Throws<ArgumentException>(() => new WorkerThread(StaticString.Empty, () => { }));
            // A null delegate gives NullReferenceException; an empty name gives ArgumentException;
            // -1 as the third argument gives ArgumentOutOfRangeException.
            Assert.Throws<NullReferenceException>(() => new WorkerThread((StaticString)"Worker", (ThreadStart)null));
            Assert.Throws<ArgumentOutOfRangeException>(() => new WorkerThread((StaticString)"Worker", parameter => { }, -1));

            // The refused object, as its constructor left it, is finalized later (under Mono a throw there ends the process).
            object refused = FormatterServices.GetUninitializedObject(typeof(WorkerThread));
            // The object was made without running any constructor; suppressing finalization stops
            // the GC from finalizing it later, and the test then calls Finalize directly so that
            // any throw fails here.
            GC.SuppressFinalize(refused);
            typeof(WorkerThread).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(refused, null);
        }

        [Fact]
        public void ConcurrentQueueKeepsEveryItemFromSeveralThreads()
        {
            Cyrotor.Threading.ConcurrentQueue<int> queue = new Cyrotor.Threading.ConcurrentQueue<int>();
            System.Threading.Thread[] producers = new System.Threading.Thread[4];
            for (int p = 0; p < producers.Length; p++)
            {
                producers[p] = new System.Threading.Thread(() =>
                {
                    for (int i = 0; i < 1000; i++)
                    {
                        // Four threads each add 0 to 999, so the queue must hold 4000 items.
                        queue.Enqueue(i);
                    }
                });
                producers[p].Start();
            }
            foreach (System.Threading.Thread producer in producers)
            {
                producer.Join();
            }

            Assert.Equal(4000, queue.Count);
            long sum = 0;
            while (queue.Count > 0)
            {
                sum += queue.Dequeue();
            }
            // Each thread adds 0 + 1 + … + 999 = 499500, so the four together give 1,998,000.
            Assert.Equal(4 * 499500, sum);
            // Dequeue on an empty queue throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => queue.Dequeue());
        }
    }
}
