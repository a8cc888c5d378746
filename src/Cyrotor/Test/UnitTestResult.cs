/*
 * A mutable record of one test run. Start, Success and Fail move State from NotEvaluated through
 * Running to Success or Failed. The overloads that take a message also store it, formatted, in
 * TestMessage. All fields are public, so a test may also set State directly.
 */
using System.Reflection;

namespace Cyrotor.Test
{
	public class UnitTestResult
	{
		public enum UnitTestState
		{
			NotEvaluated,
			Running,
			Success,
			Failed,
		}

		public UnitTestState State;
		public string UnitTestCategory;		// This category is forced by reflected method but can be overwritten by the UnitTest
		public UnitTestMethodAttribute.Scope ExecutionScope;
		public string TestMessage;
		public MethodInfo MethodInfo;

		public UnitTestResult()
		{
			this.State = UnitTestResult.UnitTestState.NotEvaluated;
			// The category starts empty rather than null, while TestMessage and MethodInfo start
			// null.
			this.UnitTestCategory = string.Empty;
		}

		/// <summary>
		/// Marks the test as "Failed".
		/// </summary>
		public void Fail()
		{
			this.State = UnitTestResult.UnitTestState.Failed;
		}

		/// <summary>
		/// Marks the test as "Failed".
		/// </summary>
		public void Fail(string message, params object[] args)
		{
			this.State = UnitTestResult.UnitTestState.Failed;
			if (message != null)
			{
				// string.Format throws FormatException when placeholders exceed the arguments
				// given. A null message leaves any earlier TestMessage unchanged.
				this.TestMessage = string.Format(message, args);
			}
		}

		/// <summary>
		/// Marks the test as "Running"
		/// </summary>
		public void Start()
		{
			this.State = UnitTestResult.UnitTestState.Running;
		}

		/// <summary>
		/// Marks the test as "Running"
		/// </summary>
		public void Start(string message, params object[] args)
		{
			this.State = UnitTestResult.UnitTestState.Running;
			if (message != null)
			{
				this.TestMessage = string.Format(message, args);
			}
		}

		/// <summary>
		/// Marks the test as "Success".
		/// </summary>
		public void Success()
		{
			this.State = UnitTestResult.UnitTestState.Success;
		}

		/// <summary>
		/// Marks the test as "Success".
		/// </summary>
		public void Success(string message, params object[] args)
		{
			this.State = UnitTestResult.UnitTestState.Success;
			if (message != null)
			{
				this.TestMessage = string.Format(message, args);
			}
		}
	}
}
