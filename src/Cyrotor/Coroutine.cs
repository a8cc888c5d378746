using System;
using System.Collections;
using System.Collections.Generic;

namespace Cyrotor
{
	/// <summary>
	/// Runs an enumerator step by step outside of the engine, or inside it through EnumerableRun.
	/// A yielded IEnumerator runs nested, to its end, before its parent goes on; an exception ends
	/// the coroutine and is handed to the exception handler.
	/// </summary>
	public class Coroutine
	{
		private readonly Stack<IEnumerator> enumerators = new Stack<IEnumerator>();

		private readonly EventHandler<CoroutineExceptionEventArgs> exceptionHandler;

		public Coroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			if (enumerator == null)
			{
				throw new ArgumentNullException("enumerator");
			}

			this.enumerators.Push(enumerator);
			this.exceptionHandler = exceptionHandler;
		}

		public bool IsFinished
		{
			get { return this.enumerators.Count == 0; }
		}

		public Exception LastException { get; private set; }

		public static Coroutine StartCoroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler)
		{
			Coroutine coroutine = new Coroutine(enumerator, exceptionHandler);
			coroutine.Run();
			return coroutine;
		}

		/// <summary>
		/// Runs one step and returns what it yielded, other than a nested enumerator.
		/// </summary>
		public object Run()
		{
			while (this.enumerators.Count > 0)
			{
				IEnumerator enumerator = this.enumerators.Peek();
				bool moved;
				try
				{
					moved = enumerator.MoveNext();
				}
				catch (Exception exception)
				{
					this.enumerators.Clear();
					this.LastException = exception;
					if (this.exceptionHandler != null)
					{
						this.exceptionHandler(this, new CoroutineExceptionEventArgs(exception));
					}
					else
					{
						Diagnostics.LogError("Unhandled exception in coroutine: {0}", exception);
					}

					return null;
				}

				if (!moved)
				{
					this.enumerators.Pop();
					continue;
				}

				IEnumerator nested = enumerator.Current as IEnumerator;
				if (nested == null)
				{
					return enumerator.Current;
				}

				this.enumerators.Push(nested);
			}

			return null;
		}

		public void RunUntilIsFinished()
		{
			while (!this.IsFinished)
			{
				this.Run();
			}
		}

		/// <summary>
		/// The enumerator to hand to the engine: each frame it runs one step and yields what the step yielded.
		/// </summary>
		public IEnumerator EnumerableRun()
		{
			while (!this.IsFinished)
			{
				object current = this.Run();
				if (!this.IsFinished)
				{
					yield return current;
				}
			}
		}
	}
}
