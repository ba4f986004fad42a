// Stand-in for VSTA's IEntryPoint, which is not served here: only the two calls through which the host starts and stops an add-in.
namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
	public interface IEntryPoint
	{
		void FinishInitialization();

		void OnShutdown();
	}
}
