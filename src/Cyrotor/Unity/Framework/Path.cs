namespace Cyrotor.Unity.Framework
{
	/// <summary>
	/// Paths of the application's files: relative ones stand from the application's folder.
	/// </summary>
	public static class Path
	{
		public static string GetFullPath(string path)
		{
			return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, path));
		}

		public static string MakeRelativeToAssetPath(string path)
		{
			string root = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(UnityEngine.Application.dataPath).TrimEnd('/', '\\')) + System.IO.Path.DirectorySeparatorChar;
			string fullPath = System.IO.Path.GetFullPath(path);
			return fullPath.StartsWith(root) ? fullPath.Substring(root.Length) : path;
		}
	}
}
