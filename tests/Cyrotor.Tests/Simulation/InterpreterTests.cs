/*
 * Tests Interpreter, which Tokenize, InfixTransform and Execute use in that order to run formulas.
 * Tokenize splits a formula into operands, operators and function or variable objects, and
 * InfixTransform reorders them into reverse Polish notation. Execute evaluates that sequence
 * against an InterpreterContext, which holds the registered variables and the SimulationObject
 * that functions read. Run chains the transform and execution, creating an empty context when none
 * is given.
 */
namespace Cyrotor.Tests.Simulation
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Cyrotor.Unity.Simulation;
    using Cyrotor.Unity.Simulation.Advanced;
    using Xunit;

    public class InterpreterTests
    {
        private static object Run(string formula, InterpreterContext context = null)
        {
            // InfixTransform accepts a formula string here and, later in this file, a token array.
            return Interpreter.Execute(Interpreter.InfixTransform(formula), context ?? new InterpreterContext(null));
        }

        [Fact]
        public void TokenizeAndInfixTransformGiveReversePolishNotation()
        {
            // Numbers stay as strings, and "!" becomes the not operator.
            object[] tokens = Interpreter.Tokenize("$Count(ClassCity) ge 2.5 and !$(Flag)");
            Assert.IsType<Interpreter.FunctionCount>(tokens[0]);
            Assert.Equal("ge", tokens[1].ToString());
            Assert.Equal("2.5", tokens[2]);
            Assert.Equal("not", tokens[4].ToString());
            Assert.Equal("Flag", ((Interpreter.Variable)tokens[5]).Key);

            // Operands come before their operators: $Count, 2.5, ge, then $(Flag), not, and.
            object[] rpn = Interpreter.InfixTransform(tokens);
            Assert.IsType<Interpreter.FunctionCount>(rpn[0]);
            Assert.Equal("2.5 ge", rpn[1] + " " + rpn[2]);
            Assert.IsType<Interpreter.Variable>(rpn[3]);
            Assert.Equal("not and", rpn[4] + " " + rpn[5]);
        }

        [Fact]
        public void ExecutesArithmeticComparisonAndBooleanFormulas()
        {
            var context = new InterpreterContext(null);
            context.Register("Yes", true);
            context.Register("No", false);

            // Operators of equal rank group from the left, so 10 − 3 − 2 is 5, not 9, and 16 / 4 /
            // 2 is 2, not 8. Multiplication comes before addition, and min works as an infix
            // operator.
            Assert.Equal(5f, Run("10 - 3 - 2"));
            Assert.Equal(2f, Run("16 / 4 / 2"));
            Assert.Equal(14f, Run("2 + 3 * 4"));
            Assert.Equal(20f, Run("(2 + 3) * 4"));
            Assert.Equal(3f, Run("3 min 5"));
            Assert.Equal(true, Run("3 gt 2 and 1 le 1"));
            // and binds tighter than or: Yes or (Yes and No) is true, whereas (Yes or Yes) and No
            // would be false.
            Assert.Equal(true, Run("$(Yes) or $(Yes) and $(No)", context));
            Assert.Equal(false, Run("$(Yes) and !$(Yes)", context));
            Assert.Equal(true, Run("2 eq 2 and 'a' ne 'b'"));
        }

        [Fact]
        public void NumbersReadTheSameInEveryCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // French formatting writes 1,5, yet both the bare and the quoted numbers still read
            // with a dot. The finally block restores the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                Assert.Equal(2.5f, Run("1.5 + 1"));
                Assert.Equal(0.5f, Run("'0.5'"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void MalformedFormulaFailsAsFalse()
        {
            // An incomplete formula and an empty program yield false instead of throwing. A null
            // formula throws, and a function with empty parentheses makes Tokenize return null.
            Assert.Equal(false, Run("1 +"));
            Assert.Equal(false, Interpreter.Execute(new object[0], new InterpreterContext(null)));
            Assert.Throws<ArgumentNullException>(() => Interpreter.Tokenize(null));
            Assert.Null(Interpreter.Tokenize("$Count()"));
        }

        [Fact]
        public void FunctionsReadTheSimulationTree()
        {
            SimulationObject cityA, cityB;
            // The numbers expected below come from the two cities and the walls that
            // SimulationData.WalledEmpire builds.
            var empire = SimulationData.WalledEmpire(out cityA, out cityB);

            var context = new InterpreterContext(empire);
            context.Register("Target", cityB);
            context.Register("Limit", 4);

            Assert.Equal(2f, Run("$Count(ClassEmpire/ClassCity)", context));
            Assert.Equal(true, Run("$Path(ClassEmpire)", context));
            Assert.Equal(8f, Run("$Property(Population)", context));
            Assert.Equal(10f, Run("$Property(ClassEmpire/CityImprovementWalls:Defense)", context));
            // The filtered count comes back as an int, while Count gives a float.
            Assert.Equal(1, Run("$PropertyFilteredCount(ClassEmpire/ClassCity:Population;gt;4)", context));
            Assert.Equal(16f, Run("$SumProperty(ClassEmpire/ClassCity:Production)", context));
            Assert.Equal(10f, Run("$MaxProperty(ClassEmpire/ClassCity:Production)", context));
            Assert.Equal(6f, Run("$MinProperty(ClassEmpire/ClassCity:Production)", context));
            // LinkProperty separates the registered variable from the property with ";", while
            // Link uses "|".
            Assert.Equal(5f, Run("$LinkProperty(Target;Population)", context));
            Assert.Equal(true, Run("$Link(Target|HasDescriptor|CityImprovement)", context));
            // The integer 4 registered as Limit compares against the float property.
            Assert.Equal(true, Run("$Property(Population) gt $(Limit)", context));

            // From here on, functions read cityB. Evaluate returns text: it substitutes function
            // results inside surrounding words and gives an empty string when a descriptor is
            // missing.
            context.SimulationObject = cityB;
            Assert.Equal("Walls", context.Evaluate("$Descriptor(CityImprovement)"));
            Assert.Equal(false, Run("$HasDescriptor(EmpireBonus)", context));
            Assert.Equal(string.Empty, context.Evaluate("$Descriptor(ClassUnit:Class)"));
            Assert.Equal("Walls of 5", context.Evaluate("Walls of $Property(Population)"));
        }
    }
}
