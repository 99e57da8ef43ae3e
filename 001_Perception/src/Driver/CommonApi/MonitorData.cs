using PerceptionDriver;
using Perception.Driver.Base;

namespace Perception.Driver.CommonApi
{
    //  This is a specialization of MonitorData that is used to store information used in 
    //  drawing of the monitor data channel data items ( Amplitudes, Time and Frequency Domains).
    //  For this WSoft drivers it is a 'dummy': monitors are currently not supported (will never happend)
    //  Therefore all methods/properties have a empy/unknown/invalid/default implementation.
    internal class MonitorData : MonitorDataBase
    {
        public MonitorData(Perception.Driver.Base.ChannelBase channel,
                                   int MMPairsPerBuffer,
                                   double TimePerBuffer,
                                   PlazaMoniTgMode TgMode,
                                   double TimeShift,
                                   PerceptionDriver.PlazaMoniDataMode MonitorMode,
                                   int ReductionFactor)
            : base(channel, MMPairsPerBuffer, TimePerBuffer, TgMode, TimeShift, MonitorMode, ReductionFactor)
        {
        }

        public override void GetVNormInformation(out double dTime, out double dY0, out double dYStep, out double dY0Amp, out double dYStepAmp, out double dY0User, out double dYStepUser, out double dDisplayFrom, out double dDisplayTo, out bool bValid)
        {
            dTime = 0.0;
            dY0 = 0.0;
            dYStep = 1.0;
            dY0Amp = 0.0;
            dYStepAmp = 1.0;
            dY0User = 0.0;
            dYStepUser = 1.0;
            m_pParent.GetDisplayFromTo(out dDisplayFrom, out dDisplayTo);
            bValid = true;
        }
    }
}
