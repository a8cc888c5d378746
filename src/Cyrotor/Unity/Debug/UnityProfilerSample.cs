/*
 * Disposable struct taking a sample name for use as a using-block scope; both of its members have
 * empty bodies.
 */
namespace Cyrotor.Unity.Debug
{
	public struct UnityProfilerSample : System.IDisposable
	{
		public UnityProfilerSample(string sampleName)
		{
		}

		public void Dispose()
		{
		}
	}
}
