/*
 * Wraps a Unity animation curve together with a name so it can be stored as a datatable element
 * and serialized to XML, with the name written as a string attribute. Callers evaluate it
 * directly, over a normalized input range, with scaled axes or with its output mapped into a
 * range. They can also go backwards from a Y value to an X value, either by a slope-following
 * search or by a fixed-step scan. Axis ranges come from the key times and from sampling. The
 * static unit-test methods build small key sets and check these helpers against plain evaluation.
 */
#pragma warning disable 0067

using System;
using System.Xml.Serialization;

using Cyrotor.Unity.Game;
using Cyrotor.Test;

using UnityEngine;

namespace Cyrotor.Unity.Framework
{
	using Math = System.Math;

	[Diagnostics.Tag("UnitTests")]
	[Serializable]
	public class AnimationCurve : IDatatableElement
	{
		#region Fields


		/// <summary>
		/// Backing store for Name; XML reads and writes it through XmlSerializableName, while Curve
		/// is serialized as its own element.
		/// </summary>
		private StaticString name;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationCurve"/> class.
		/// </summary>
		public AnimationCurve()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationCurve"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public AnimationCurve(
			StaticString name)
		{
			this.Name = name;
			// Creating an empty Unity curve here means Curve is never null after this constructor,
			// unlike the parameterless one. Methods that do not check Curve, such as
			// EvaluateInverse, FindNearestXValue and the range methods, need Curve to be set
			// before they are called.
			this.Curve = new UnityEngine.AnimationCurve();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationCurve" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="keys">The keys.</param>
		public AnimationCurve(
			StaticString name,
			Keyframe[] keys)
		{
			this.Name = name;
			this.Curve = new UnityEngine.AnimationCurve(keys);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AnimationCurve"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="animationCurve">The animation curve whose keys are copied.</param>
		public AnimationCurve(
			StaticString name,
			UnityEngine.AnimationCurve animationCurve)
		{
			this.Name = name;
			// A new Unity curve is built from the source's key array, so this instance and the
			// source are separate curve objects.
			this.Curve = new UnityEngine.AnimationCurve(animationCurve.keys);
		}

		#endregion Constructors

		#region UT

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateInverse(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[2];
			// Both keys have tangents of 1, giving the straight line y = x on [0, 1], so the
			// inverse of each evaluated value should be the input x itself.
			keys[0] = new Keyframe(0.0f, 0.0f, 1.0f, 1.0f);
			keys[1] = new Keyframe(1.0f, 1.0f, 1.0f, 1.0f);
			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float expected;
			float found;
			float error;
			float step = 0.01f;
			for (x = 0f; x <= 1f; x += step)
			{
				expected = baseCurve.Evaluate(x);
				// With float.Epsilon as the precision, an early return needs an almost exact
				// match. Otherwise the search runs its full 9 steps (10 minus the starting index
				// of 1) and returns its last estimate.
				found = baseCurve.EvaluateInverse(expected, 0f, float.Epsilon, 10);
				error = Math.Abs(x - found);
				if (error < 0.001f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 1f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The abscisse value found ({0}) is not equals to the expected value ({1})", found, x);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateInverse2(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[3];
			// Rises from 0 to a peak of 1 at x = 0.5, then falls back to 0, so each Y below 1 has
			// two X values. This test only checks the rising half, starting the search from 0.
			keys[0] = new Keyframe(0.0f, 0.0f, 2.0f, 2.0f);
			keys[1] = new Keyframe(0.5f, 1.0f, 0.0f, 0.0f);
			keys[2] = new Keyframe(1.0f, 0.0f, -2.0f, -2.0f);

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float expected;
			float found;
			float error;
			float step = 0.01f;
			for (x = 0f; x <= 0.5f; x += step)
			{
				expected = baseCurve.Evaluate(x);
				found = baseCurve.EvaluateInverse(expected, 0f, float.Epsilon, 10);
				error = Math.Abs(x - found);
				if (error < 0.001f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 0.5f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The abscisse value found ({0}) is not equals to the expected value ({1})", found, x);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateInverse3(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[3];
			keys[0] = new Keyframe(0.0f, 0.0f, 2.0f, 2.0f);
			keys[1] = new Keyframe(0.5f, 1.0f, 0.0f, 0.0f);
			keys[2] = new Keyframe(1.0f, 0.0f, -2.0f, -2.0f);

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float expected;
			float found;
			float error;
			float step = 0.01f;
			for (x = 0.5f; x <= 1f; x += step)
			{
				expected = baseCurve.Evaluate(x);
				// Starting the search at the peak (0.5) keeps it on the falling half, where the
				// expected x values of this loop lie.
				found = baseCurve.EvaluateInverse(expected, 0.5f, float.Epsilon, 10);
				error = Math.Abs(x - found);
				if (error < 0.001f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 0.5f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The abscisse value found ({0}) is not equals to the expected value ({1})", found, x);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateInverse4(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[4];
			keys[0] = new Keyframe(0.0f, 0.0f, 2.5f, 2.5f);
			// Keys 1 and 2 share Y = 1, so the curve is level between 0.4 and 0.6. The two loops
			// skip that span and use a looser 0.01 tolerance.
			keys[0].tangentMode = 21;
			keys[1] = new Keyframe(0.4f, 1.0f, 2.5f, 0.0f);
			keys[1].tangentMode = 21;
			keys[2] = new Keyframe(0.6f, 1.0f, 0.0f, -2.5f);
			keys[2].tangentMode = 21;
			keys[3] = new Keyframe(1.0f, 0.0f, -2.5f, -2.5f);
			keys[3].tangentMode = 21;

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float expected;
			float found;
			float error;

			float step = 0.01f;
			for (x = 0f; x <= 0.4f; x += step)
			{
				expected = baseCurve.Evaluate(x);
				found = baseCurve.EvaluateInverse(expected, 0f, float.Epsilon, 10);
				error = Math.Abs(x - found);
				if (error < 0.01f)
				{
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The abscisse value found ({0}) is not equals to the expected value ({1})", found, x);
				return;
			}

			for (x = 0.6f; x <= 1f; x += step)
			{
				expected = baseCurve.Evaluate(x);
				// The second loop starts its search at 0.6, the start of the falling side, so that
				// it converges on that side.
				found = baseCurve.EvaluateInverse(expected, 0.6f, float.Epsilon, 10);
				error = Math.Abs(x - found);
				if (error < 0.01f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 0.8f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The abscisse value found ({0}) is not equals to the expected value ({1})", found, x);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateWithScaledXAxis(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[3];
			keys[0] = new Keyframe(0.0f, 0.0f, 1.0f, 1.0f);
			keys[1] = new Keyframe(1.0f, 1.0f, 1.0f, 1.0f);
			keys[2] = new Keyframe(2.0f, 2.0f, 1.0f, 1.0f);

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float baseValue;
			float expected;
			float step = 0.1f;
			for (x = 0f; x <= 2f; x += step)
			{
				baseValue = baseCurve.Evaluate(x);
				// Scaling X by 2 while passing 2x gives Curve(2x / 2) = Curve(x), so the result
				// must equal the unscaled value. For example, x = 0.5 is passed as 1 and evaluated
				// at 0.5.
				expected = baseCurve.EvaluateWithScaledAxis(2f * x, 2f, 1f);
				if (Math.Abs(baseValue - expected) < 0.001f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 2f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The unscaled value for the x={0} is {1} while the scaled value is {2}", x, baseValue, expected);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_EvaluateWithScaledYAxis(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[3];
			keys[0] = new Keyframe(0.0f, 0.0f, 1.0f, 1.0f);
			keys[1] = new Keyframe(1.0f, 1.0f, 1.0f, 1.0f);
			keys[2] = new Keyframe(2.0f, 2.0f, 1.0f, 1.0f);

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float x;
			float baseValue;
			float expected;
			float step = 0.1f;
			for (x = 0f; x <= 2f; x += step)
			{
				baseValue = baseCurve.Evaluate(x);
				// Scaling Y by 2 with an unscaled X should give exactly twice the base value, e.g.
				// 2 * Curve(1) = 2.
				expected = baseCurve.EvaluateWithScaledAxis(x, 1f, 2f);
				if (Math.Abs((baseValue * 2f) - expected) < 0.001f)
				{
					unitTestResult.State = UnitTestResult.UnitTestState.Success;
					unitTestResult.TestMessage = string.Format("The test works for {0} x values.", 2f / step);
					continue;
				}

				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("The unscaled value for the x={0} is {1} while the scaled value is {2}", x, baseValue, expected);
				return;
			}
		}

		[UnitTestMethod("Framework", UnitTestMethodAttribute.Scope.Global)]
		public static void UnitTest_AnimationCurveGetAxisRange(UnitTestResult unitTestResult)
		{
			Keyframe[] keys = new Keyframe[3];
			keys[0] = new Keyframe(0f, 0f, 1f, 1f);
			keys[1] = new Keyframe(1f, 1f, 1f, 1f);
			keys[2] = new Keyframe(2f, 2f, 1f, 1f);

			AnimationCurve baseCurve = new AnimationCurve();
			baseCurve.Curve = new UnityEngine.AnimationCurve(keys);

			float minimumValue;
			float maximumValue;
			baseCurve.GetXAxisRange(out minimumValue, out maximumValue);

			float minimumYValue;
			float maximumYValue;
			// Precision 100 over the X range [0, 2] gives a sampling step of 0.02.
			baseCurve.GetYAxisRange(out minimumYValue, out maximumYValue, 100f);

			if (minimumValue != 0f || maximumValue != 2f)
			{
				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("Invalid range found [{0},{1}], it must be [0,2].", minimumValue, maximumValue);
				return;
			}

			if (minimumYValue != 0f || maximumYValue != 2f)
			{
				unitTestResult.State = UnitTestResult.UnitTestState.Failed;
				unitTestResult.TestMessage = string.Format("Invalid range found [{0},{1}], it must be [0,2].", minimumYValue, maximumYValue);
				return;
			}

			unitTestResult.State = UnitTestResult.UnitTestState.Success;
		}

		#endregion

		#region XML Serialization

		[XmlElement]
		[SerializeField]
		public UnityEngine.AnimationCurve Curve { get; set; }

		[XmlAttribute("Name")]
		[SerializeField]
		public string XmlSerializableName
		{
			// Converts between the string form used by the XML attribute and the StaticString held
			// in name.
			get { return (string)this.Name; }
			set { this.Name = (StaticString)value; }
		}

		[XmlIgnore]
		public StaticString Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		#endregion XML Serializaion

		#region Methods

		/// <summary>
		/// A forward difference: (f(x + h) - f(x)) / h. For y = x with h = 0.01, the result is (x +
		/// 0.01 - x) / 0.01 = 1.
		/// </summary>
		public float ComputeDifferenceQuotient(
			float x,
			float h = (float)0.01)
		{
			// Only exactly zero is rejected; a negative h gives a backward difference instead.
			if (h == 0f)
			{
				throw new ArgumentOutOfRangeException("h", "h must be strictly greater than 0.");
			}
			return (this.Curve.Evaluate(x + h) - this.Curve.Evaluate(x)) / h;
		}

		public float Evaluate(
			float xValue)
		{
			if (this.Curve == null)
			{
				Diagnostics.LogError("Tried to evaluate an non-initialized curve.");
				return 0;
			}

			return this.Curve.Evaluate(xValue);
		}

		public float Evaluate(
			float xValue,
			float xMinimumValue,
			float xMaximumValue)
		{
			if (this.Curve == null)
			{
				Diagnostics.LogError("Tried to evaluate an non-initialized curve.");
				return 0;
			}
			// Maps xValue from [xMinimumValue, xMaximumValue] onto [0, 1]. For example, a range of
			// [10, 20] with x = 15 evaluates at 0.5, and x = 25 clamps to 1.
			float dx = xMaximumValue - xMinimumValue;
			// A zero-width range would divide by zero, so the curve is evaluated at the raw
			// xMinimumValue instead of a normalized position.
			if (Math.Abs(dx) < float.Epsilon)
			{
				return this.Curve.Evaluate(xMinimumValue);
			}
			float xcurve = Mathf.Clamp01((xValue - xMinimumValue) / dx);
			return this.Curve.Evaluate(xcurve);
		}

		public float EvaluateAndUnnormalize(
			float xValue,
			float yMinimumValue,
			float yMaximumValue)
		{
			if (this.Curve == null)
			{
				Diagnostics.LogError("Tried to evaluate an non-initialized curve.");
				return 0;
			}
			if (yMaximumValue < yMinimumValue)
			{
				throw new ArgumentOutOfRangeException("yMaximumValue", "yMaximumValue must be greater than yMinimumValue.");
			}

			// Treats the curve output as a fraction of the Y range. For example, an output of 0.5
			// with the range [10, 30] gives 10 + 0.5 * 20 = 20; equal bounds give a constant
			// result.
			float dy = yMaximumValue - yMinimumValue;
			float normValue = this.Curve.Evaluate(xValue);
			return yMinimumValue + (normValue * dy);
		}

		/// <summary>
		/// Evaluates the specified Y value and return the nearest X abscissa value from the curve using a numerical method.
		/// </summary>
		/// <param name="yValue">The Y value.</param>
		/// <param name="x0">The x0 initial guess.</param>
		/// <param name="precision">The precision.</param>
		/// <param name="maximumIterationCount">The maximum iteration count.</param>
		/// <returns></returns>
		public float EvaluateInverse(
			float yValue,
			float x0 = 0f,
			float precision = 0.001f,
			int maximumIterationCount = 10)
		{
			// The search follows the local slope from the current guess: step = (target - current
			// Y) / slope. It stops once |Y - target| is below precision, or after
			// maximumIterationCount - 1 steps, returning the latest X.
			float y0 = Curve.Evaluate(x0);
			for (int i = 1; i < maximumIterationCount; ++i)
			{
				// The slope comes from a forward difference over 0.01, so it may not match the
				// true derivative near a key.
				float dy = this.ComputeDifferenceQuotient(x0, 0.01f);

				float dx = 0f;
				// sometimes the slope in x0 is not sufficient to estimate xn
				if (Math.Abs(dy) > 0.01f)
				{
					// Clamping the step to ±1 stops a small slope from throwing the guess far
					// away. For example, y0 = 0, target 0.5 and slope 1 give a step of 0.5.
					dx = Mathf.Clamp((yValue - y0) / dy, -1f, 1f);
				}
				else
				{
					// When the curve is nearly flat, the search moves 0.01 to the right, or to the
					// left once it has reached 1, rather than dividing by a slope close to zero.
					dx = x0 < 1f ? 0.01f : -0.01f;
				}

				// Guesses are kept within [0, 1], so this search only inverts curves over that
				// domain.
				float xn = Mathf.Clamp(x0 + dx, 0f, 1f);
				float yn = this.Curve.Evaluate(xn);
				if (Math.Abs(yn - yValue) < precision)
				{
					return xn;
				}

				x0 = xn;
				y0 = yn;
			}

			return x0;
		}

		/// <summary>
		/// Evaluates the specified X value using a scaled axis.
		/// The evaluated absissa value is returned by the following formula (yValue = Evaluate(xValue / xScale) * yScale).
		/// </summary>
		/// <param name="xValue">The x value.</param>
		/// <param name="xScale">The x scale factor.</param>
		/// <param name="yScale">The y scale factor.</param>
		/// <returns>The scaled evaluated ordinate value of this curve.</returns>
		public float EvaluateWithScaledAxis(
			float xValue,
			float xScale = 1f,
			float yScale = 1f)
		{
			if (this.Curve == null)
			{
				Diagnostics.LogError("Tried to evaluate an non-initialized curve.");
				return 0;
			}
			if (xScale <= 0f)
			{
				Diagnostics.LogWarning("Tried to evaluate a curve with an X-Axis scaled to 0.");
				// When the X scale is zero or negative, the value at x = 0 is returned without
				// yScale applied.
				return Curve.Evaluate(0f);
			}

			// For example, xValue 3 with xScale 2 and yScale 4 returns Curve(1.5) * 4.
			return this.Curve.Evaluate(xValue / xScale) * yScale;
		}

		public float FindNearestXValue(
			float yValue,
			float xMin = 0f,
			float xMax = 1f,
			float xPrecision = 0.001f)
		{
			if (xPrecision <= 0f)
			{
				throw new ArgumentOutOfRangeException("xPrecision");
			}

			if (xMin >= xMax)
			{
				throw new ArgumentOutOfRangeException("xMin");
			}

			// A brute-force scan of [xMin, xMax] in xPrecision steps; the defaults take about 1000
			// evaluations. Because the comparison is strict, the first X with the smallest
			// difference wins.
			float x = xMin;
			float y = this.Curve.Evaluate(x);

			float absDiff = Math.Abs(y - yValue);
			float nearestX = x;
			float nearestAbsDiff = absDiff;

			while (x < xMax)
			{
				// X is incremented before it is evaluated, so the final sample can lie up to one
				// step beyond xMax.
				x = x + xPrecision;
				y = this.Curve.Evaluate(x);

				absDiff = Math.Abs(y - yValue);
				if (absDiff < nearestAbsDiff)
				{
					nearestX = x;
					nearestAbsDiff = absDiff;
				}
			}

			return nearestX;
		}

		public void GetXAxisRange(
			out float minimumValue,
			out float maximumValue)
		{
			// With no keys the loop never runs, so the outputs stay at float.MaxValue and
			// float.MinValue.
			minimumValue = float.MaxValue;
			maximumValue = float.MinValue;

			for (int i = 0; i < this.Curve.keys.Length; ++i)
			{
				Keyframe key = this.Curve.keys[i];
				minimumValue = Mathf.Min(minimumValue, key.time);
				maximumValue = Mathf.Max(maximumValue, key.time);
			}
		}

		public void GetYAxisRange(
			out float minimumValue,
			out float maximumValue,
			float precision = 10f)
		{
			if (precision < 1f)
			{
				throw new ArgumentOutOfRangeException("precision");
			}
			minimumValue = float.MaxValue;
			maximumValue = float.MinValue;

			float xMinimum;
			float xMaximum;
			this.GetXAxisRange(out xMinimum, out xMaximum);

			// Divides the X range into precision intervals; for example, [0, 2] with 10 gives a
			// step of 0.2. The float.Epsilon floor keeps the step positive when all keys share one
			// time.
			float step = Mathf.Max((xMaximum - xMinimum) / precision, float.Epsilon);

			// Running to xMaximum + step makes sure the last key time is still sampled despite
			// accumulated float rounding in x.
			for (float x = xMinimum; x < xMaximum + step; x += step)
			{
				float y = this.Evaluate(x);
				minimumValue = Mathf.Min(minimumValue, y);
				maximumValue = Mathf.Max(maximumValue, y);
			}
		}


		public AnimationCurve Clone()
		{
			// The name becomes the source name followed by " (clone)", and the curve is rebuilt
			// from the key array so the clone does not share the Unity curve object.
			AnimationCurve result = new AnimationCurve((StaticString)(string.Format("{0} (clone)", name)), this.Curve.keys);
			return result;
		}
		#endregion
	}
}

#pragma warning restore 0067
