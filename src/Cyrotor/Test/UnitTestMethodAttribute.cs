/*
 * Marks a method as a unit test, with a category for running subsets and a Scope. AllowMultiple
 * lets one method carry several of these, e.g. one per category. Both values are fixed at
 * construction.
 */
using System;

namespace Cyrotor.Test
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class UnitTestMethodAttribute:Attribute
	{
		public enum Scope
		{
			/// <summary>
			/// Global scope, in private and public assemblies
			/// </summary>
			Global,
			/// <summary>
			/// Application scope, only privately accessibles
			/// </summary>
			Application,
			/// <summary>
			/// Game scope.
			/// </summary>
			Game
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Cyrotor.Test.UnitTestMethodAttribute"/> class. Set applicationScope
		/// to define whether the test can only be run from within the application
		/// </summary>
		/// <param name="category">Used to be able to call subset of unit tests (for example during automatic validations of content/features)</param>
		/// <param name="applicationScope">Define wether test should be run in a Game scope or Application scope</param>
		public UnitTestMethodAttribute(string category = "_default", Scope applicationScope = Scope.Global)
		{
			// With no arguments, the category is "_default" and the scope is Global.
			this.ApplicationScope = applicationScope;
			this.Category = category;
		}

		public string Category { get; private set; }
		public Scope ApplicationScope { get; private set; }
	}
}
