/*
 * Turns raw sample bytes into doubles through one interface with three converters: doubles are
 * copied as they are, 16-bit integers are scaled linearly from a minimum and maximum, and floats
 * are widened. A caller passes a byte block and a preallocated values array sized to the sample
 * count.
 */
using System;
using Perception.Core.Diagnostics;


namespace NorroRix
{
    internal interface ISampleConverter
    {
        /// <summary>
        /// Fills values in place from bytes; each converter shown returns true.
        /// </summary>
        bool Convert(byte[] bytes, double[] values);
    }

    internal class DoubleSampleConverter : ISampleConverter
    {
        #region ISampleConverter Member

        public bool Convert(byte[] bytes, double[] values)
        {
            // Copies the bytes straight into the double array, so values must hold at least
            // bytes.Length / 8 elements.
            Buffer.BlockCopy(bytes, 0, values , 0, bytes.Length);
            return true;
        }

        #endregion
    }

    internal class ShortSampleConverter : ISampleConverter
    {
        double min;
        double max;
        double multiplier;

        public ShortSampleConverter(double minValue, double maxValue)
        {
           min = minValue;
           max = maxValue;
           // Maps raw shorts onto min..max: with min 0 and max 10, raw 32767 gives 10 and raw 0
           // gives 0.
           multiplier = (maxValue - minValue ) / (double) short.MaxValue;
        }
        #region ISampleConverter Member

        public bool Convert(byte[] bytes, double[] values)
        {
            short[] shortArray = new short[bytes.Length / 2];
            Buffer.BlockCopy(bytes, 0, shortArray, 0, bytes.Length);
            // The loop runs to values.Length, so values must not be longer than the number of
            // decoded samples.
            for (int i=0; i < values.Length; i++)
            {
               values[i] = shortArray[i] * multiplier + min;
            }
            
            return true;
        }

        #endregion
    }

    internal class FloatSampleConverter : ISampleConverter
    {
        #region ISampleConverter Member

        public bool Convert(byte[] bytes, double[] values)
        {
             float[] floatArray = new float[bytes.Length / 4];
            Buffer.BlockCopy(bytes, 0, floatArray, 0, bytes.Length);
            for (int i = 0; i < values.Length; i++)
            {
               values[i] = floatArray[i] ;
            }

            return true;
        }

        #endregion
    }
}
