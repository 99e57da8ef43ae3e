/*
 * Provides one generic helper that disposes an object held in a variable and then clears that
 * variable through the ref parameter.
 */
using System;

namespace Perception.CommonApi.APIWrapper.Helpers
{
    class Helpers
    {
        /// <summary>
        /// Disposes the passed object and sets it to null
        /// </summary>
        /// <typeparam name="T">IDisposable object</typeparam>
        /// <param name="obj"></param>
        internal static void Dispose<T>(ref T obj) where T : class, IDisposable
        {
            if (obj != null)
            {
                obj.Dispose();
            }

            // Null is written even when obj was already null, so calling twice is harmless.
            obj = null;
        }
    }
}
