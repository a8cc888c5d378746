/*
 * Finds every static method, public or not, in the assembly that holds Diagnostics and carries
 * UnitTestMethodAttribute. It invokes each one with a fresh UnitTestResult whose MethodInfo is
 * set. The test stops at the first result whose State is not Success and reports the method and
 * its TestMessage.
 */
using System.Linq;
using System.Reflection;

using Cyrotor.Test;

using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class UnitTestMethodTests
	{
		/// <summary>
		/// Runs every [UnitTestMethod] of the library in the build.
		/// </summary>
		[Fact]
		public void TheLibrarysOwnUnitTestMethodsSucceed()
		{
			MethodInfo[] methods = typeof(Diagnostics).Assembly.GetTypes()
				.SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				.Where(method => method.IsDefined(typeof(UnitTestMethodAttribute), false))
				.ToArray();
			Assert.NotEmpty(methods);

			foreach (MethodInfo method in methods)
			{
				UnitTestResult result = new UnitTestResult();
				result.MethodInfo = method;
				method.Invoke(null, new object[] { result });
				Assert.True(result.State == UnitTestResult.UnitTestState.Success, method.DeclaringType.Name + "." + method.Name + ": " + result.TestMessage);
			}
		}
	}
}
