/*
 * Checks the AgeModifier animations, including interpolation modes, reverse, delayed and repeating
 * play, and the switches that follow a control's hover and pressed states. Each test fixes
 * Time.deltaTime and runs one frame before the modifiers start. It then steps EngineLoop a set
 * number of frames, so elapsed time is deltaTime times the number of frames. Every test gets a
 * fresh root from the field initializer.
 */
using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AgeGui
{
	public class ModifierTests
	{
		private readonly AgeTransform root = AgeGuiScene.Build();

		/// <summary>
		/// Adds an element carrying modifier T with the given duration and TimeScaleDependant
		/// turned on.
		/// </summary>
		private T Modifier<T>(AgeTransform parent, float duration) where T : AgeModifier
		{
			T modifier = AgeGuiScene.Add<T>(parent, 0f, 0f, 100f, 10f);
			modifier.Duration = duration;
			modifier.TimeScaleDependant = true;
			return modifier;
		}

		[Fact]
		public void EachModifierMovesItsValueFromStartToEndOverTheDuration()
		{
			AgeModifierAlpha alpha = Modifier<AgeModifierAlpha>(root, 1f);
			AgeModifierAnchor anchor = Modifier<AgeModifierAnchor>(root, 1f);
			anchor.AnimateLeft = anchor.AnimateLeftMargin = true;
			anchor.EndLeft = 100f;
			anchor.EndLeftMargin = 10f;
			AgeModifierPosition position = Modifier<AgeModifierPosition>(root, 1f);
			position.AnimateX = position.AnimateHeight = true;
			position.EndX = 100f;
			position.StartHeight = 10f;
			position.EndHeight = 30f;
			AgeModifierRotation rotation = Modifier<AgeModifierRotation>(root, 1f);
			rotation.AgeTransform.LocalMatrix = true;
			rotation.EndTiltAngle = 90f;
			AgeModifierScale scale = Modifier<AgeModifierScale>(root, 1f);
			AgePrimitive tinted = AgeGuiScene.Add<AgePrimitive>(root, 0f, 0f, 10f, 10f);
			AgeModifierColor color = tinted.gameObject.AddComponent<AgeModifierColor>();
			color.Duration = 1f;
			color.TimeScaleDependant = true;
			AgePrimitiveLabel counted = AgeGuiScene.Label(root, 100f);
			AgeModifierCounter counter = counted.gameObject.AddComponent<AgeModifierCounter>();
			counter.StartValue = 0;
			counter.Duration = 1f;
			counter.TimeScaleDependant = true;
			AgePrimitiveSector sector = AgeGuiScene.Add<AgePrimitiveSector>(root, 0f, 0f, 10f, 10f);
			AgeModifierSector sectorModifier = sector.gameObject.AddComponent<AgeModifierSector>();
			sectorModifier.AnimateMinAngle = true;
			sectorModifier.EndMinAngle = 90f;
			sectorModifier.Duration = 1f;
			sectorModifier.TimeScaleDependant = true;
			AgeModifierTextureArray textures = Modifier<AgeModifierTextureArray>(root, 1f);
			textures.TextureArray = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
			Receiver images = textures.gameObject.AddComponent<Receiver>();
			AgePrimitiveLabel typed = AgeGuiScene.Label(root, 200f);
			typed.Text = "hello world";
			AgeModifierTypewriter typewriter = typed.gameObject.AddComponent<AgeModifierTypewriter>();
			typewriter.Duration = 1f;
			typewriter.TimeScaleDependant = true;
			// At 0.25 s per frame, the two frames after the start are 0.5 s of the 1 s duration,
			// so every value below sits halfway.
			Time.deltaTime = 0.25f;
			EngineLoop.Frame();

			root.StartAllModifiers(true, true);
			EngineLoop.Run(2);
			Assert.Equal(0.5f, alpha.AgeTransform.Alpha);
			Assert.Equal(50f, anchor.AgeTransform.PercentLeft);
			Assert.Equal(5f, anchor.AgeTransform.PixelMarginLeft);
			// X goes halfway from 0 to 100, and height goes halfway from 10 to 30, giving 20.
			Assert.Equal(new Rect(50f, 0f, 100f, 20f), position.AgeTransform.Position);
			Assert.Equal(45f, rotation.AgeTransform.TiltAngle);
			Assert.Equal(0.5f, scale.AgeTransform.UniformScale);
			Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), tinted.TintColor);
			// The counter is expected to read 5 halfway and 10 at the end.
			Assert.Equal("5", counted.Text);
			Assert.Equal(45f, sector.MinAngle);
			// Halfway through the three textures, the last image the modifier sent to the Receiver
			// is the one at index 1.
			Assert.Same(textures.TextureArray[1], images.Arguments[images.Arguments.Count - 1]);
			Assert.Equal(6, typed.CurrentCharInLine);
			Assert.True(root.GetChildren()[0].ModifiersRunning);

			EngineLoop.Run(2);
			Assert.Equal(1f, alpha.AgeTransform.Alpha);
			Assert.Equal(new Rect(100f, 0f, 100f, 30f), position.AgeTransform.Position);
			Assert.Equal(Color.white, tinted.TintColor);
			Assert.Equal("10", counted.Text);
			Assert.Same(textures.TextureArray[2], images.Arguments[images.Arguments.Count - 1]);
			// After the full second, alpha reads 1, the tint white and the typewriter's line
			// position -1, and the first child no longer reports modifiers running.
			Assert.Equal(-1, typed.CurrentCharInLine);
			Assert.False(root.GetChildren()[0].HaveModifiersRunning());
		}

		[Fact]
		public void TheInterpolationModesShapeTheValue()
		{
			AgeInterpolationMode[] modes = { AgeInterpolationMode.LINEAR, AgeInterpolationMode.SQUARE, AgeInterpolationMode.SQUARE_ROOT, AgeInterpolationMode.CURVE };
			AgeModifierAlpha[] fades = new AgeModifierAlpha[modes.Length];
			for (int index = 0; index < modes.Length; index++)
			{
				fades[index] = Modifier<AgeModifierAlpha>(root, 2f);
				fades[index].AnimationMode = modes[index];
				fades[index].AnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 2f);
			}
			// With a 2 s duration and 0.5 s frames, one frame gives t = 0.25. Linear gives 0.25,
			// square 0.25² = 0.0625 and square root √0.25 = 0.5. The curve is linear from (0,0) to
			// (1,2), so 2 x 0.25 = 0.5.
			Time.deltaTime = 0.5f;
			EngineLoop.Frame();

			root.StartAllModifiers(true, true);
			EngineLoop.Frame();
			Assert.Equal(new[] { 0.25f, 0.0625f, 0.5f, 0.5f }, System.Array.ConvertAll(fades, fade => fade.AgeTransform.Alpha));
		}

		[Fact]
		public void ModifiersPlayInReverseRepeatAndWaitForTheirDelay()
		{
			AgeModifierAlpha reverse = Modifier<AgeModifierAlpha>(root, 2f);
			AgeModifierAlpha delayed = Modifier<AgeModifierAlpha>(root, 2f);
			// The 1 s delay leaves alpha at 0 after 1 s. At 2.5 s, 1.5 s of the 2 s duration have
			// run, so alpha is 0.75.
			delayed.StartDelay = 1f;
			AgeModifierAlpha repeating = Modifier<AgeModifierAlpha>(root, 1f);
			// The 1 s repeating fade wraps to 0 at 1 s and reads 0.5 at 2.5 s, and it keeps
			// running.
			repeating.Repeating = true;
			Time.deltaTime = 0.5f;
			EngineLoop.Frame();

			// Played in reverse, alpha falls from 1: after 1 s of 2 it is 0.5, and after 2.5 s it
			// ends at 0.
			reverse.AgeTransform.StartAllModifiers(false);
			delayed.AgeTransform.StartAllModifiers(true);
			repeating.AgeTransform.StartAllModifiers(true);
			EngineLoop.Run(2);
			Assert.Equal(0.5f, reverse.AgeTransform.Alpha);
			Assert.Equal(0f, delayed.AgeTransform.Alpha);
			Assert.Equal(0f, repeating.AgeTransform.Alpha);
			EngineLoop.Run(3);
			Assert.Equal(0f, reverse.AgeTransform.Alpha);
			Assert.Equal(0.75f, delayed.AgeTransform.Alpha);
			Assert.Equal(0.5f, repeating.AgeTransform.Alpha);
			Assert.True(repeating.AgeTransform.ModifiersRunning);

			// Resetting the delayed fade stops its modifiers.
			delayed.AgeTransform.ResetAllModifiers(true);
			Assert.False(delayed.AgeTransform.ModifiersRunning);
		}

		[Fact]
		public void SwitchesFollowTheHoverAndOnStatesThroughThePropagator()
		{
			AgeControlButton button = AgeGuiScene.Add<AgeControlButton>(root, 0f, 0f, 100f, 100f);
			AgePrimitive tinted = AgeGuiScene.Add<AgePrimitive>(button.AgeTransform, 0f, 0f, 10f, 10f);
			AgeModifierColorSwitch colorSwitch = tinted.gameObject.AddComponent<AgeModifierColorSwitch>();
			colorSwitch.HoverColor = Color.red;
			colorSwitch.HoverOnColor = Color.green;
			AgeModifierImageSwitch imageSwitch = AgeGuiScene.Add<AgeModifierImageSwitch>(button.AgeTransform, 0f, 0f, 10f, 10f);
			imageSwitch.NormalImage = imageSwitch.OnImage = new Texture2D(1, 1);
			imageSwitch.HoverImage = new Texture2D(1, 1);
			imageSwitch.HoverOnImage = new Texture2D(1, 1);
			// The image switch's current image is read as the last argument recorded by this
			// Receiver.
			Receiver images = imageSwitch.gameObject.AddComponent<Receiver>();
			AgePrimitiveLabel label = AgeGuiScene.Label(button.AgeTransform, 100f);
			AgeModifierLabelSwitch labelSwitch = label.gameObject.AddComponent<AgeModifierLabelSwitch>();
			labelSwitch.NormalText = "off";
			labelSwitch.OnText = "on";
			AgeModifierInteractionPropagator propagator = AgeGuiScene.Add<AgeModifierInteractionPropagator>(button.AgeTransform, 0f, 0f, 10f, 10f);
			// The primitive below the propagator gets its own color switch, and it is expected to
			// follow the button's hover as well.
			AgePrimitive deep = AgeGuiScene.Add<AgePrimitive>(propagator.AgeTransform, 0f, 0f, 10f, 10f);
			deep.gameObject.AddComponent<AgeModifierColorSwitch>().HoverColor = Color.blue;
			// At 0.05 s per frame, each pair of frames below gives the switches time to settle.
			Time.deltaTime = 0.05f;

			AgeGuiScene.MoveTo(50f, 50f);
			EngineLoop.Run(2);
			Assert.Equal(Color.red, tinted.TintColor);
			Assert.Same(imageSwitch.HoverImage, images.Arguments[images.Arguments.Count - 1]);
			Assert.Equal("off", label.Text);
			Assert.Equal(Color.blue, deep.TintColor);

			// Pressing moves the switches to their hover-on values, and the label shows its on
			// text.
			AgeGuiScene.Press(0);
			EngineLoop.Run(2);
			Assert.Equal(Color.green, tinted.TintColor);
			Assert.Same(imageSwitch.HoverOnImage, images.Arguments[images.Arguments.Count - 1]);
			Assert.Equal("on", label.Text);

			AgeGuiScene.Release(0);
			// Released and moved away, both switched primitives are expected back to white.
			AgeGuiScene.MoveTo(300f, 300f);
			EngineLoop.Run(2);
			Assert.Equal(Color.white, tinted.TintColor);
			Assert.Equal(Color.white, deep.TintColor);
		}
	}
}
