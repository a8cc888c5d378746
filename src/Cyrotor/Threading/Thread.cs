/*
 * Wraps System.Threading.Thread so that every worker has a non-empty name and runs its delegate
 * inside Job or ParameterizedJob. Those catch exceptions, log them and keep them in
 * ExceptionsHandled. The owner creates the wrapper, calls Start once, and later calls
 * LogHandledExceptions or Dispose to report and clear the kept exceptions; Dispose also aborts a
 * thread that is still running. Since workers are always named, IsMainThread and GetThreadId treat
 * any unnamed thread as the main thread. Abort sets a flag that stops the general catch handlers
 * from keeping exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cyrotor.Test;
using System.Diagnostics;

namespace Cyrotor.Threading
{
	/// <summary>
	/// Class to build named threads that catch and keep the exceptions
	/// related to a given thread, so that they can be logged later on
	/// </summary>
	public class Thread : IDisposable
	{
		/// <summary>
		/// Disposed flag.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// The thread start.
		/// </summary>
		private ThreadStart threadStart;

        /// <summary>
        /// Parametrized thread start.
        /// </summary>
		private ParameterizedThreadStart parameterizedThreadStart;

        /// <summary>
        /// The thread.
        /// </summary>
        private System.Threading.Thread thread;

        /// <summary>
        /// Aborted flag.
        /// </summary>
        private bool aborted = false;

		/// <summary>
		/// Initializes a new instance of the <see cref="Cyrotor.Threading.Thread"/> class.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="start">Start.</param>
		public Thread (StaticString name, ParameterizedThreadStart start)
		{
			// An empty name is refused because an unnamed worker would be taken for the main
			// thread by IsMainThread and GetThreadId.
			if (StaticString.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The thread name must be not empty.", "name");
			}

			if (start == null)
			{
				// A null start raises NullReferenceException carrying "start" as its message.
				throw new NullReferenceException("start");
			}

			// Create the list size for possible and unlikely nested threads
			this.ExceptionsHandled = new List<Exception>();
            // Only one of the two delegate fields is set. Start(object) passes its argument
            // through ParameterizedJob, and Start() passes null.
            this.parameterizedThreadStart = start;
            this.thread = new System.Threading.Thread(ParameterizedJob);
			// The name is stored on the wrapper, and cast to string on the system thread, whose
			// Name can be assigned only once.
			this.thread.Name = (string)(this.Name = name);
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="Cyrotor.Threading.Thread"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="start">Start.</param>
		public Thread (StaticString name, ThreadStart start)
		{
			if (StaticString.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The thread name must be not empty.", "name");
			}

			if (start == null)
			{
				throw new NullReferenceException("start");
			}

			// Create the list size for possible and unlikely nested threads
			this.ExceptionsHandled = new List<Exception>();
            this.threadStart = start;
            // Job takes no parameter, so calling Start(object) on this thread makes
            // System.Threading.Thread throw InvalidOperationException.
            this.thread = new System.Threading.Thread(Job);
			this.thread.Name = (string)(this.Name = name);
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="Cyrotor.Threading.Thread"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="start">Start.</param>
        /// <param name="maxStackSize">Max stack size.</param>
		public Thread(StaticString name, ParameterizedThreadStart start, int maxStackSize)
        {
			if (StaticString.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The thread name must be not empty.", "name");
			}

            if (start == null)
            {
                throw new NullReferenceException("start");
            }
            else if (maxStackSize < 0)
            {
                // A negative size is refused before any thread object exists; zero keeps the
                // runtime default stack size.
                throw new ArgumentOutOfRangeException("maxStackSize", "maxStackSize is less than zero.");
            }

			// Create the list size for possible and unlikely nested threads
			this.ExceptionsHandled = new List<Exception>();
            this.parameterizedThreadStart = start;
            this.thread = new System.Threading.Thread(ParameterizedJob, maxStackSize);
			this.thread.Name = (string)(this.Name = name);
        }

        /// <summary>
		/// Initializes a new instance of the <see cref="Cyrotor.Threading.Thread"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="start">Start.</param>
        /// <param name="maxStackSize">Max stack size.</param>
		public Thread(StaticString name, ThreadStart start, int maxStackSize)
        {
			if (StaticString.IsNullOrEmpty(name))
			{
				throw new ArgumentException("The thread name must be not empty.", "name");
			}

            if (start == null)
            {
                throw new NullReferenceException("start");
            }
            else if (maxStackSize < 0)
            {
                throw new ArgumentOutOfRangeException("maxStackSize", "maxStackSize is less than zero.");
            }

			// Create the list size for possible and unlikely nested threads
			this.ExceptionsHandled = new List<Exception>();
            this.threadStart = start;
            this.thread = new System.Threading.Thread(Job, maxStackSize);
			this.thread.Name = (string)(this.Name = name);
        }

		/// <summary>
		/// Unit test to validate system configuration
		/// </summary>
		/// <param name="unitTestResult">Unit test result.</param>
		[UnitTestMethodAttribute("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_Thread(UnitTestResult unitTestResult)
		{
			// Success is set as soon as the worker has started. The test only checks that a named
			// thread can be built and started, while the worker goes on sleeping for 5000 ms.
			unitTestResult.State = UnitTestResult.UnitTestState.Running;

			Diagnostics.Log("Main thread log");
			// The delegate takes no parameter, so the ThreadStart constructor is chosen and the
			// worker runs through Job.
			Thread t = new Thread((StaticString)"MyThread", delegate()
			{
				Diagnostics.Log("Thread log");
                System.Threading.Thread.Sleep(5000);
            });
			t.Start();

			unitTestResult.State = UnitTestResult.UnitTestState.Success;
		}

		/// <summary>
		/// Release resources
		/// </summary>
		~Thread ()
		{
			// With disposing false, Dispose(bool) still logs the kept exceptions and aborts a live
			// thread.
			this.Dispose(false);
		}

		/// <summary>
		/// Gets a value indicating whether this instance is main thread.
		/// </summary>
		/// <value><c>true</c> if this instance is main thread; otherwise, <c>false</c>.</value>
		public static bool IsMainThread
		{
			get
			{
				System.Threading.Thread currentThread = System.Threading.Thread.CurrentThread;
				string name = currentThread.Name;

				// Any thread without a name counts here, e.g. a thread-pool thread that was never
				// named.
				return string.IsNullOrEmpty(name);
			}
		}

		/// <summary>
		/// All the exceptions handled by the thread host
		/// </summary>
		public List<Exception> ExceptionsHandled
		{
			// Written by the worker from its catch handlers, and read and cleared by the owner in
			// LogHandledExceptions.
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is alive.
		/// </summary>
		/// <value><c>true</c> if this instance is alive; otherwise, <c>false</c>.</value>
		public bool IsAlive
		{
			get
			{
				// After Dispose the thread field is null, so IsAlive is false and ThreadId is -1.
				if (this.thread == null)
					return false;

				return this.thread.IsAlive;
			}
		}

		/// <summary>
		/// CurrentThread id.
		/// </summary>
		public int ThreadId
		{
			get
			{
				if (this.thread == null) 
					return -1;

				return this.thread.ManagedThreadId;
			}
		}

		/// <summary>
		/// Gets the name of the CurrentThread.
		/// </summary>
		/// <value>The name.</value>
		public StaticString Name
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the id of the specified thread, 0 for the main thread.
		/// </summary>
		/// <value>The thread id.</value>
		public static int GetThreadId(System.Threading.Thread thread)
		{
			if (thread == null)
			{
				throw new ArgumentNullException("thread");
			}

			// Main thread?
			if (string.IsNullOrEmpty(thread.Name))
				return 0;

			// Named threads report ManagedThreadId and unnamed ones report 0, the same rule as
			// IsMainThread.
			return thread.ManagedThreadId;
		}

		public void Abort()
        {
            // Does nothing for a thread that is unstarted, finished or disposed.
            if (this.thread != null && this.thread.IsAlive)
            {
                this.thread.Abort();
                // Tells the general catch handler not to log or keep further exceptions from this
                // worker. Dispose aborts without setting it.
                this.aborted = true;
            }
        }

		/// <summary>
		/// This method should not generate errors but rather handle them. If a thread generates an error, or does not handled an exception
		/// that was thrown by a compenent this method will log it. The error inside logs are however not sufficiently generic to actually telling
		/// information about basing itself on thread data. This is devised to help getting the proper errors inside logs.
		/// </summary>
		public void LogHandledExceptions()
		{
			lock (this.ExceptionsHandled)
			{
				for (int i = 0; i < this.ExceptionsHandled.Count; i++)
				{
					// Each kept exception is logged with the thread name, its message and its stack
					// trace.
					Diagnostics.LogError("Exception thrown in thread \"{0}\" : {1}.\n{2}", this.Name, this.ExceptionsHandled[i].Message, this.ExceptionsHandled[i].StackTrace);
				}
				// The list is emptied, so a second call logs nothing already reported.
				this.ExceptionsHandled.Clear();
			}
		}

		/// <summary>
		/// Dispose this instance.
		/// </summary>
		public void Dispose()
			
		{
			// GC.SuppressFinalize is not called, so the finalizer still runs later, but the
			// disposed flag turns that pass into a no-op.
			this.Dispose(true);
		}

		public void Start()
		{
			// A second call throws ThreadStateException. After Dispose the field is null, so the
			// call throws NullReferenceException.
			this.thread.Start();
		}

		/// <summary>
		/// Start the specified parameter.
		/// </summary>
		/// <param name="parameter">Parameter.</param>
		public void Start(object parameter)
		{
			this.thread.Start(parameter);
		}

		/// <summary>
		/// Dispose the specified disposing.
		/// </summary>
		/// <param name="disposing">If set to <c>true</c> disposing.</param>
		protected virtual void Dispose(bool disposing)
		{
			// A constructor that refused its argument left no list and no thread to release.
			if (!this.disposed && this.ExceptionsHandled != null)
			{
				// Kept exceptions are reported before the thread is torn down, whether the call
				// comes from Dispose or from the finalizer.
				this.LogHandledExceptions();

				if (this.thread != null && this.thread.IsAlive)
				{
					// Raises ThreadAbortException inside the worker, which reaches the catch in
					// Job or ParameterizedJob.
					this.thread.Abort();
				}

				this.thread = null;
				this.disposed = true;
			}
		}

		/// <summary>
		/// Job this instance. This method tries to call the threadStart
		/// delegate that was provided during thread creation.
		/// </summary>
		private void Job()
		{
			try
			{
				// Runs on the worker thread, so exceptions caught below belong to this worker.
				this.threadStart();
			}
			catch (ThreadAbortException)
			{
				// Logged but not kept. The runtime raises ThreadAbortException again at the end of
				// this catch, so the thread still ends.
				Diagnostics.LogError("Thread was aborted!");
			}
			catch (Exception ex)
			{
                // Other exceptions are logged and added to ExceptionsHandled, for the owner to
                // report later, unless Abort was called on this wrapper.
                if (!this.aborted)
                {
                    Diagnostics.LogError("Exception caught: {0}\n{1}", ex.ToString(), ex.StackTrace);
					lock (this.ExceptionsHandled) { this.ExceptionsHandled.Add(ex); }
                }
			}
		}

		/// <summary>
		/// Job this instance. This method tries to call the parameterizedThreadStart
		/// delegate that was provided during thread creation.
		/// </summary>
		private void ParameterizedJob(object parameter)
		{
			try
			{
				// Handles errors as Job does, passing on the argument given to Start, or null from
				// Start().
				this.parameterizedThreadStart(parameter);
			}
			catch (ThreadAbortException)
			{
				Diagnostics.LogError("Thread was aborted!");
			}
			catch (Exception ex)
			{
                if (!this.aborted)
                {
                    Diagnostics.LogError("Exception caught: {0}\n{1}", ex.ToString(), ex.StackTrace);
					lock (this.ExceptionsHandled) { this.ExceptionsHandled.Add(ex); }
                }
			}
		}
	}
}
