/*
 * Links a project-level coroutine to Unity's scheduler. StartCoroutine builds the wrapper, hands
 * its EnumerableRun enumerator to the behaviour, and keeps the Unity handle in Coroutine. The
 * optional handler is passed to the base class unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Unity
{
	public class UnityCoroutine : Coroutine
	{
		#region Constructors
		public UnityCoroutine(IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
			: base(enumerator, exceptionHandler)
		{
		}
		#endregion

		#region Properties
		public UnityEngine.Coroutine Coroutine { get; private set; }
		#endregion

		#region Static methods
		public static UnityCoroutine StartCoroutine(MonoBehaviour behaviour, IEnumerator enumerator, EventHandler<CoroutineExceptionEventArgs> exceptionHandler = null)
		{
			UnityCoroutine coroutine = new UnityCoroutine(enumerator, exceptionHandler);
			coroutine.Coroutine = behaviour.StartCoroutine(coroutine.EnumerableRun());
			return coroutine;
		}
		#endregion
	}
}
