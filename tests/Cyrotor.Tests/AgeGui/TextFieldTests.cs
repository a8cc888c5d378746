/*
 * Drives the text controls of a test GUI scene with simulated clicks and keys, then checks the
 * label text, the caret and the callbacks they send. A control is focused by clicking inside it
 * before typing.
 */
using System;
using System.IO;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.AgeGui
{
	public class TextFieldTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test starts from a freshly built
		/// scene and an empty call list.
		/// </summary>
		private readonly AgeTransform root = AgeGuiScene.Build();
		private readonly Receiver receiver = AgeGuiScene.Receiver();

		/// <summary>
		/// Puts a 200 by 20 box with a label at (100, y) and adds the control to it; a click at
		/// (150, y + 10) hits its middle.
		/// </summary>
		private T Field<T>(float y) where T : AgeControlTextArea
		{
			AgeTransform field = AgeGuiScene.Add<AgeTransform>(root, 100f, y, 200f, 20f);
			AgeGuiScene.Label(field, 200f);
			return field.gameObject.AddComponent<T>();
		}

		[Fact]
		public void ATextFieldTakesTypingEditingKeysAndValidation()
		{
			AgeControlTextField field = Field<AgeControlTextField>(100f);
			field.OnValidateObject = receiver.gameObject;
			field.OnValidateMethod = "OnValidate";
			AgeTransform cursor = AgeGuiScene.Add<AgeTransform>(field.AgeTransform, 0f, 0f, 2f, 16f);
			cursor.gameObject.AddComponent<AgePrimitive>();
			cursor.gameObject.AddComponent<AgeModifierCursor>();
			AgeGuiScene.Click(150f, 110f);

			// Four letters, two backspaces and one step left leave the caret between a and b, so
			// the X goes there.
			AgeGuiScene.Key("abcd");
			AgeGuiScene.Key("\b\b");
			AgeGuiScene.Key(string.Empty, KeyCode.LeftArrow);
			AgeGuiScene.Key("X");
			Assert.Equal("aXb", field.AgePrimitiveLabel.Text);
			Assert.Equal(20f, cursor.X);
			Assert.Equal(Color.white, cursor.GetComponent<AgePrimitive>().TintColor);

			// Delete takes the b, leaving "aX" before " foo bar" is typed; Ctrl+Left then goes to
			// the start of "bar" and Ctrl+Right to the end.
			AgeGuiScene.Key(string.Empty, KeyCode.Delete);
			AgeGuiScene.Key(" foo bar");
			AgeGuiScene.Key(string.Empty, KeyCode.LeftControl, KeyCode.LeftArrow);
			AgeGuiScene.Key("Y");
			AgeGuiScene.Key(string.Empty, KeyCode.LeftControl, KeyCode.RightArrow);
			AgeGuiScene.Key("!");
			Assert.Equal("aX foo Ybar!", field.AgePrimitiveLabel.Text);

			AgeGuiScene.Key(string.Empty, KeyCode.Return);
			Assert.Equal(new[] { "OnValidate" }, receiver.Calls);

			// A click outside the field takes the focus away and hides the caret.
			AgeGuiScene.Click(500f, 500f);
			Assert.Equal(0f, cursor.GetComponent<AgePrimitive>().TintColor.a);
		}

		[Fact]
		public void LengthAndValidCharsHoldAndAnEmptyFieldTakesTheWordKeys()
		{
			AgeControlTextField field = Field<AgeControlTextField>(100f);
			field.TextMaxLength = 4;
			field.ValidChars = "0123456789";
			AgeGuiScene.Click(150f, 110f);
			// The word moves on an empty field must not fail; the console is captured so that a
			// printed exception shows up in the check.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			AgeGuiScene.Key(string.Empty, KeyCode.LeftControl, KeyCode.LeftArrow);
			AgeGuiScene.Key(string.Empty, KeyCode.LeftControl, KeyCode.RightArrow);
			Console.SetOut(console);
			Assert.DoesNotContain("Exception", log.ToString());
			// Letters are refused, and the fifth digit is cut by the limit of four.
			AgeGuiScene.Key("1a2b345");
			Assert.Equal("1234", field.AgePrimitiveLabel.Text);
			// Inserting at the front of a full field keeps the new digit and cuts the last one, so
			// 1234 becomes 7123.
			AgeGuiScene.Key(string.Empty, KeyCode.LeftControl, KeyCode.LeftArrow);
			AgeGuiScene.Key("7");
			Assert.Equal("7123", field.AgePrimitiveLabel.Text);

			AgeControlTextArea area = Field<AgeControlTextArea>(300f);
			AgeGuiScene.Click(150f, 310f);
			AgeGuiScene.Key("ab\ncd");
			Assert.Equal("ab\ncd", area.AgePrimitiveLabel.Text);
			Assert.Equal(2, area.AgePrimitiveLabel.TextLines.Count);
			// The DEL character removes the word before the caret, so "gh" goes and "ij" follows
			// "ef ".
			AgeGuiScene.Key(" ef gh\u007fij");
			Assert.Equal("ab\ncd ef ij", area.AgePrimitiveLabel.Text);
		}

		[Fact]
		public void AKeyBindingFieldSendsTheKeyPressAndItsRelease()
		{
			KeyBindingTextField field = Field<KeyBindingTextField>(100f);
			field.OnKeyDownObject = field.OnKeyUpObject = receiver.gameObject;
			field.OnKeyDownMethod = "OnKeyDown";
			field.OnKeyUpMethod = "OnKeyUp";
			Time.time = 5f;
			AgeGuiScene.Click(150f, 110f);
			Assert.Empty(receiver.Calls);

			// Holding the key across three frames gives one key-down call.
			Input.SetKey(KeyCode.A, true);
			EngineLoop.Run(3);
			Assert.Equal(new[] { "OnKeyDown" }, receiver.Calls);
			Input.SetKey(KeyCode.A, false);
			EngineLoop.Frame();
			Assert.Equal(new[] { "OnKeyDown", "OnKeyUp" }, receiver.Calls);
		}
	}
}
