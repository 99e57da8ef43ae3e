/*
 * Turns the facade's scan result into IDevice wrappers, one WDevice per library Device, all
 * sharing the same facade. Any exception during the scan or while wrapping is logged, and the
 * devices wrapped so far are still returned, so callers get a possibly partial or empty list and
 * never an exception.
 */
using Perception.CommonApi.APIWrapper.Helpers;
using Perception.CommonApi.APIWrapper.Interfaces;
using Perception.Win32.Helpers;
using System;
using System.Collections.Generic;

namespace Perception.CommonApi.APIWrapper
{
    /// <summary>
    /// An environment wrapper
    /// </summary>
    internal class WEnvironment
    {
        private ICommonApiFacade _facade;

        /// <summary>
        /// Creates a new WEnvironment
        /// </summary>
        public WEnvironment(ICommonApiFacade facade)
        {
            _facade = facade;
        }

        /// <summary>
        /// Returns a Scan performed by the DAqEnvironment
        /// </summary>
        /// <returns></returns>
        public List<IDevice> Scan()
        {
            using (APILockingHelper.Lock)
            {
                var retval = new List<IDevice>();
                try
                {
                    foreach (var device in _facade.Scan())
                    {
                        retval.Add(new WDevice(_facade, device));
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogException(ex);
                }

                return retval;
            }
        }
    }
}
