// Stand-in for the driver server's framework (Perception.Driver.Base): a channel's subscription to monitor (live display)
// data; the driver answers how its values are normalised.
using PerceptionDriver;

namespace Perception.Driver.Base
{
	public abstract class MonitorDataBase
	{
		/// <summary>The channel the data comes from.</summary>
		protected ChannelBase m_pParent;

		protected MonitorDataBase(ChannelBase channel, int MMPairsPerBuffer, double TimePerBuffer, PlazaMoniTgMode TgMode, double TimeShift, PlazaMoniDataMode MonitorMode, int ReductionFactor)
		{
			m_pParent = channel;
		}

		public abstract void GetVNormInformation(out double dTime, out double dY0, out double dYStep, out double dY0Amp, out double dYStepAmp, out double dY0User, out double dYStepUser, out double dDisplayFrom, out double dDisplayTo, out bool bValid);
	}
}
