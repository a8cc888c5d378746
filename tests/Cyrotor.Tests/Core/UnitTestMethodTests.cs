using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cyrotor.Test;
using Xunit;

namespace Cyrotor.Tests.Core
{
    public class UnitTestMethodTests
    {
        private static readonly string[] CoreTypes = { "Cyrotor.BitField", "Cyrotor.Collections.UnitTests", "Cyrotor.Threading.Thread", "Cyrotor.Unity.Framework.AnimationCurve" };

        public static IEnumerable<object[]> CoreUnitTests()
        {
            return CoreTypes
                .SelectMany(name => typeof(BitField).Assembly.GetType(name, true).GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(method => method.IsDefined(typeof(UnitTestMethodAttribute), false))
                .Select(method => new object[] { method.DeclaringType.FullName, method.Name });
        }

        [Theory]
        [MemberData(nameof(CoreUnitTests))]
        public void FirstCommitUnitTestReportsSuccess(string typeName, string methodName)
        {
            MethodInfo method = typeof(BitField).Assembly.GetType(typeName, true).GetMethod(methodName);
            UnitTestResult result = new UnitTestResult();

            method.Invoke(null, new object[] { result });

            Assert.True(result.State == UnitTestResult.UnitTestState.Success, result.TestMessage);
        }
    }
}
