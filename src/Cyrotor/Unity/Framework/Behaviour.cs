using System.Collections;

using UnityEngine;

namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Base of the framework's components: the engine calls Awake when the component is added and
	/// runs Start as a coroutine before its first update.
	/// </summary>
	public abstract class Behaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual IEnumerator Start()
		{
			yield break;
		}
	}
}
