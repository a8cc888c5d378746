/*
 * Adds rows to a table, each row given as strings.
 */
namespace Cyrotor.Unity.UI
{
	public interface ITableContentManager
	{
		void AddRow(params string[] elements);
	}
}
