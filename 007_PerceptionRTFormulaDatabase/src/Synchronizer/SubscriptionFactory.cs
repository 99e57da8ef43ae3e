/*
 * Creates min-max subscriptions by looking up the named pool entry and passing it, with the other
 * parameters, to MinMaxSubscription.
 */
using Perception.Common.DataMgrHelper;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	class SubscriptionFactory : ISubscriptionFactory
	{
		public IMinMaxSubscription SubscribeMinMax(string sourceName, string groupName, double history, double lengthInSeconds, double intervalLength)
		{
			var source = PoolEntryEx.GetPoolEntry(sourceName);
			return new MinMaxSubscription(source, groupName, history, lengthInSeconds, intervalLength);
		}
	}
}
