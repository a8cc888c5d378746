/*
 * Checks the versioned database store. Each successful LoadDatabase of a palette file replaces
 * what GetDatabase returns, and Commit and RollbackTo move between revisions counted from
 * CurrentRevision. A malformed file or a type that is not an element is refused and leaves no
 * database.
 */
using System.IO;

using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Xml;

using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class DatabaseTests
	{
		/// <summary>
		/// {0} becomes the name of the single color in the palette named Test, which ColorName
		/// reads back.
		/// </summary>
		private const string Palette = "<Datatable><XmlColorPalette Name=\"Test\"><ColorReference Name=\"{0}\" /></XmlColorPalette></Datatable>";

		public DatabaseTests()
		{
			// Resets the shared engine state before every test, so revisions and loaded databases
			// from other tests do not leak in.
			TestEngine.Reset();
		}

		[Fact]
		public void LoadsCommitAndRollBack()
		{
			int start = Databases.CurrentRevision;
			Assert.True(Databases.LoadDatabase<XmlColorPalette>(WriteFile(string.Format(Palette, "First")), null, null));
			Databases.Commit();
			byte[] firstHash = Databases.ComputeHash();
			Assert.True(Databases.LoadDatabase<XmlColorPalette>(WriteFile(string.Format(Palette, "Second")), null, null));
			Assert.Equal("Second", ColorName());
			// The hash follows the loaded content: loading Second changes it even before any
			// Commit.
			Assert.NotEqual(firstHash, Databases.ComputeHash());

			// start + 1 is the revision made by the first Commit, so rolling back to it restores
			// First; start itself comes before any load, so no database is left.
			Databases.RollbackTo(start + 1);
			Assert.Equal("First", ColorName());

			Databases.RollbackTo(start);
			Assert.Null(Databases.GetDatabase<XmlColorPalette>(false));
			Assert.Throws<System.InvalidOperationException>(() => Databases.GetDatabase<XmlColorPalette>());
		}

		[Fact]
		public void AMalformedFileOrATypeThatIsNoElementDoesNotLoad()
		{
			Assert.False(Databases.LoadDatabase<XmlColorPalette>(WriteFile("<Datatable><XmlColorPalette"), null, null));
			Assert.False(Databases.LoadDatabase<string>(WriteFile(string.Format(Palette, "First")), null, null));
			Assert.Null(Databases.GetDatabase<XmlColorPalette>(false));
		}

		private static string ColorName()
		{
			XmlColorPalette palette;
			Assert.True(Databases.GetDatabase<XmlColorPalette>().TryGetValue("Test", out palette));
			return palette.Colors[0].Name.ToString();
		}

		/// <summary>
		/// Each call returns a fresh temporary path, so the two loads never read the same file.
		/// </summary>
		private static string WriteFile(string content)
		{
			string path = System.IO.Path.GetTempFileName();
			File.WriteAllText(path, content);
			return path;
		}
	}
}
