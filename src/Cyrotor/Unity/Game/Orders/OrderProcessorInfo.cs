/*
 * Binds a target object to the methods that handle one kind of order. OrderProcessorAttribute
 * names the order type and a base name, which defaults to the type's name. Initialize looks up
 * public instance methods named that base name plus "Preprocessor" and plus "Processor", each
 * taking exactly one parameter of the order type. Preprocess and Process then invoke the methods
 * found, passing the order as the single argument.
 */
#pragma warning disable 0108
namespace Cyrotor.Unity.Game.Orders
{
	using System;
	using System.Collections;
	using System.Reflection;

	using UnityEngine;

	/// <summary>
	/// AllowMultiple lets one class carry an attribute for each order type it handles.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class OrderProcessorAttribute : Attribute
	{
		public OrderProcessorAttribute(Type orderType)
		{
			this.OrderType = orderType;
			this.OrderName = orderType.Name;
		}

		public OrderProcessorAttribute(Type orderType, string orderName)
		{
			this.OrderType = orderType;
			this.OrderName = orderName;
		}

		public Type OrderType { get; private set; }

		public string OrderName { get; private set; }
	}

	public class OrderProcessorInfo
	{
		private MethodInfo preprocessorMethodInfo;
		private MethodInfo processorMethodInfo;

		public OrderProcessorInfo()
		{
		}

		public object Target { get; private set; }

		public bool Initialize(object target, OrderProcessorAttribute attribute)
		{
			this.Target = target;

			Type[] argumentsType = new Type[] { attribute.OrderType };
			// For OrderName "Move" this gives "MovePreprocessor" and "MoveProcessor"; the match
			// must also have the exact single parameter type.
			string preprocessorMethodName = attribute.OrderName + "Preprocessor";
			string processorMethodName = attribute.OrderName + "Processor";

			this.preprocessorMethodInfo = GetMethod(this.Target.GetType(), preprocessorMethodName, argumentsType);
			this.processorMethodInfo = GetMethod(this.Target.GetType(), processorMethodName, argumentsType);

			if (this.preprocessorMethodInfo == null && this.processorMethodInfo == null)
			{
				Diagnostics.LogError("Neither the preprocessor nor the processor methods (for the order '{0}') have been found in the agency of type '{1}'.", attribute.OrderName, target.GetType());
			}

			// Returns false, after logging, when neither method exists. A match for either one
			// alone is enough to succeed.
			return this.preprocessorMethodInfo != null || this.processorMethodInfo != null;
		}

		/// <summary>
		/// With no preprocessor the order passes. Otherwise the method's return value is unboxed to
		/// bool, so a preprocessor must return bool.
		/// </summary>
		public bool Preprocess(Order order)
		{
			if (this.preprocessorMethodInfo == null)
			{
				return true;
			}
			return (bool)this.preprocessorMethodInfo.Invoke(this.Target, new object[] { order });
		}

		/// <summary>
		/// Yields the processor's return value to whoever drives this enumerator. With no processor
		/// the enumerator ends without yielding anything.
		/// </summary>
		public IEnumerator Process(Order order)
		{
			if (this.processorMethodInfo != null)
			{
				yield return this.processorMethodInfo.Invoke(this.Target, new object[] { order });
			}
		}

		/// <summary>
		/// Searches for a public instance method with exactly these parameter types, moving up the
		/// base types while no match is found.
		/// </summary>
		private MethodInfo GetMethod(Type type, string methodName, Type[] argumentsType)
		{
			MethodInfo methodInfo = null;
			do
			{
				methodInfo = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public, null, argumentsType, null);
				type = type.BaseType;
			}
			while (methodInfo == null && type.BaseType != null);
			return methodInfo;
		}
	}
}
