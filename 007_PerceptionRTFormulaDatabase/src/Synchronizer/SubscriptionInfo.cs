/*
 * Keeps a subscription together with the identifier of the variable it was made for, so both can
 * be looked up by input name.
 */
using Perception.RTFormulaDatabase.Synchronizer;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    internal class SubscriptionInfo
    {
        internal ISubscriptionBase Subscription { get; private set; }
        internal object Identifier { get; private set; }

        internal SubscriptionInfo(ISubscriptionBase subscription, object identifier)
        {
            Subscription = subscription;
            Identifier = identifier;
        }
    }
}
