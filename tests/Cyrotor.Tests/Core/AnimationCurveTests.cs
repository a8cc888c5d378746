/*
 * Checks the framework's named curve on straight lines: plain, normalised and scaled evaluation,
 * inverse lookup, argument checks, cloning and XML serialisation. Line builds two keys, at the
 * origin and at the end point, with tangents equal to the slope, so the values are exactly slope ×
 * x between them.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;
using FrameworkCurve = Cyrotor.Unity.Framework.AnimationCurve;

namespace Cyrotor.Tests.Core
{
    public class AnimationCurveTests
    {
        private static FrameworkCurve Line(float endTime, float endValue)
        {
            float slope = endValue / endTime;
            return new FrameworkCurve((StaticString)"Line", new[] { new Keyframe(0f, 0f, slope, slope), new Keyframe(endTime, endValue, slope, slope) });
        }

        [Fact]
        public void EvaluatesOnNormalizedAndScaledAxes()
        {
            FrameworkCurve curve = Line(2f, 4f);
            float minimum;
            float maximum;

            // On the line to (2, 4), x 1 gives 2. x 10 on the range 0 to 20 is halfway and gives
            // 1. 50 lies past that range's end and gives the end's value, 2, as does a range of
            // zero width.
            Assert.Equal(2f, curve.Evaluate(1f), 4);
            Assert.Equal(1f, curve.Evaluate(10f, 0f, 20f), 4);
            Assert.Equal(2f, curve.Evaluate(50f, 0f, 20f), 4);
            Assert.Equal(2f, curve.Evaluate(50f, 1f, 1f), 4);
            // Value 2 at x 1 maps onto 10 to 20 as 10 + 2 × 10 = 30. With x scaled by 2 and y by
            // 3, x 2 reads the curve at 1 and gives 2 × 3 = 6, and a zero x scale gives 0.
            Assert.Equal(30f, curve.EvaluateAndUnnormalize(1f, 10f, 20f), 4);
            Assert.Equal(6f, curve.EvaluateWithScaledAxis(2f, 2f, 3f), 4);
            Assert.Equal(0f, curve.EvaluateWithScaledAxis(2f, 0f, 3f), 4);
            Assert.Equal(2f, curve.ComputeDifferenceQuotient(0.5f), 3);
            curve.GetXAxisRange(out minimum, out maximum);
            Assert.Equal(new[] { 0f, 2f }, new[] { minimum, maximum });
            curve.GetYAxisRange(out minimum, out maximum);
            Assert.Equal(0f, minimum, 4);
            Assert.Equal(4f, maximum, 4);
        }

        [Fact]
        public void FindsTheAbscissaOfAValue()
        {
            FrameworkCurve curve = Line(1f, 1f);

            Assert.Equal(0.7f, curve.FindNearestXValue(0.7f), 2);
        }

        [Fact]
        public void RefusesBadArgumentsAndAMissingCurve()
        {
            FrameworkCurve curve = Line(1f, 1f);

            // A curve with no keys evaluates to 0 instead of throwing.
            Assert.Equal(0f, new FrameworkCurve().Evaluate(0.5f));
            Assert.Equal(0f, new FrameworkCurve().Evaluate(0.5f, 0f, 1f));
            // A zero step, a minimum above the maximum, a zero last argument, equal bounds and the
            // 0.5 extra argument each throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => curve.ComputeDifferenceQuotient(0.5f, 0f));
            Assert.Throws<ArgumentOutOfRangeException>(() => curve.EvaluateAndUnnormalize(0.5f, 2f, 1f));
            Assert.Throws<ArgumentOutOfRangeException>(() => curve.FindNearestXValue(0.5f, 0f, 1f, 0f));
            Assert.Throws<ArgumentOutOfRangeException>(() => curve.FindNearestXValue(0.5f, 1f, 1f));
            Assert.Throws<ArgumentOutOfRangeException>(() => curve.GetYAxisRange(out float minimum, out float maximum, 0.5f));
        }

        [Fact]
        public void CloneCopiesTheKeysUnderANewName()
        {
            FrameworkCurve curve = Line(1f, 1f);
            FrameworkCurve clone = curve.Clone();
            // Moving the clone's key leaves the source reading 1, so the clone holds its own keys.
            clone.Curve.MoveKey(1, new Keyframe(1f, 5f));

            Assert.Equal("Line (clone)", (string)clone.Name);
            Assert.Equal(1f, curve.Evaluate(1f), 4);
            Assert.Equal(5f, clone.Evaluate(1f), 4);
        }

        [Fact]
        public void XmlSerializerRoundTripsNameAndKeys()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(FrameworkCurve));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, Line(2f, 4f));

            FrameworkCurve read = (FrameworkCurve)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal("Line", (string)read.Name);
            Assert.Equal(2f, read.Evaluate(1f), 4);
        }
    }
}
