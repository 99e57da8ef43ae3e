/*
 * Describes the sample axis of the recording as a start value, a step and a sample count.
 * SetSampleCount lets XMLReader.ReadDataAgain change the count in place when a reread returns a
 * different number of lines.
 */
using RecordingInterface;
namespace Perception.Recording.Loader.XML
{
    public class XMLDataSweep : Perception.Recording.Loader.Base.DataSweep
    {
        public XMLDataSweep(double StartTime, double XStep, int sampleCount)
            : base(StartTime, XStep, sampleCount)
        {
        }

        public override void GetInfo(out double StartTime, out double EndTime, out double TriggerTime,
                                    out TriggerSourceInfo TriggerSource, out bool Finished)
        {
            base.GetInfo(out StartTime, out EndTime, out TriggerTime, out TriggerSource, out Finished);
        }
        public void SetSampleCount(int nSampleCount)
        {
            SampleCount = nSampleCount;
        }


    }
}
