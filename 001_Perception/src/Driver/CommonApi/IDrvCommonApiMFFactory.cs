/*
 * Declares a factory contract that checks a module type string, wraps a scanned device, and builds
 * a controllable mainframe from arguments XML.
 */
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Driver.Base;
using PerceptionDriver;

namespace Perception.Driver.CommonApi
{
	public interface IDrvCommonApiMFFactory
	{
		DrvScannedMF Create(IDevice device);
		IDrvCtrlMainFrame CreateMainframe(string ArgumentsXML,ConfigurationMonitorBase cfgMonitor, DrvScannedMF scannedMf);
		bool IsSupportedType(string moduleType);
	}
}
