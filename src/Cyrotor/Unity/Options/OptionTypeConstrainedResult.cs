/*
 * Lists the results of an option type constraint: success or an unknown failure.
 */
namespace Cyrotor.Unity.Options
{
	public enum OptionTypeConstrainedResult
	{
		Ok,
		FailedUnknown,
	}
}
