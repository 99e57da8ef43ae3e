using System.Collections.Generic;

namespace Perception.CommonApi.APIWrapper.Interfaces
{
    public interface ISystem
    {
         /// <summary>
        /// Scan system for existing ModulesInterfaces
        /// </summary>
        /// <returns>list of modules</returns>
        List<IDevice> Scan();
        /// <summary>
        /// Prepares the DAQ for measurement (Start EtherCat Bus and TwinCat).
        /// </summary>
        void PrepareDaq();
        /// <summary>
        /// Stops the DAQ after measurement.
        /// </summary>
        void StopDaq();
        /// <summary>
        /// Start actual measurement
        /// </summary>
        void StartDaq();
        /// <summary>
        /// Starts transferring the data from the hardware to the PC for a set measurement. To be called after StopDaq.
        /// </summary>
        void PrepareData();
        /// <summary>
        /// Get Start Time when StopDaq() was called.
        /// </summary>
        double StartTime { get; }
    }
}
