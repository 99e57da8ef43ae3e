/*
 * Subscribes each configured input to the subscription manager and, for each section, gathers what
 * every subscription holds into a CollectedData keyed by input name. ConnectInputs fills a
 * name-keyed map of subscriptions, CollectData reads that map, and DisconnectInputs unregisters
 * everything and empties it. The block creates one instance per ConnectInputs call and disposes it
 * on disconnect.
 */
using System;
using System.Collections.Generic;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    /// <summary>
    /// Gathers data from the subscription manager for the connected inputs.
    /// </summary>
    internal class DataSubscriber : IDisposable
    {
        /// <summary>
        /// Gathered data for one section
        /// </summary>
        public class CollectedData : IEnumerable<InputData>
        {
            /// <summary>
            /// Reading a name that is not present throws KeyNotFoundException; setting a name
            /// replaces any earlier entry for it.
            /// </summary>
            public InputData this[string name]
            {
                get
                {
                    return m_Data[name];
                }
                set
                {
                    m_Data[name] = value;
                }
            }

            public int Count
            {
                get
                {
                    return m_Data.Count;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public IEnumerator<InputData> GetEnumerator()
            {
                foreach (var value in m_Data.Values)
                {
                    yield return value;
                }
            }

            private Dictionary<string, InputData> m_Data = new Dictionary<string, InputData>();
        }

        public DataSubscriber(ISubscriptionManager dataCollector)
        {
            m_DataCollector = dataCollector;
        }

        ~DataSubscriber()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisconnectInputs();
            }
            // On the finalizer path only the manager reference is dropped; subscriptions are
            // unregistered only by an explicit Dispose.
            m_DataCollector = null;
        }

        #region Subscription

        /// <summary>
        /// A null subscription throws InputNotAvailableException, while subscriptions made earlier
        /// in the loop stay in the map until DisconnectInputs. A repeated input name makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public void ConnectInputs(IEnumerable<Variable> inputs, string blockName)
        {
            foreach (var input in inputs)
            {
                var subscription = m_DataCollector.SubscribeMinMax(input.Name, blockName, input.ExcludeFromSubscription);

                if (subscription == null)
                {
                    throw new InputNotAvailableException(input.Name);
                }

                m_Subscriptions.Add(input.Name, new SubscriptionInfo(subscription, input.Identifier));
            }
        }

        public void DisconnectInputs()
        {
            foreach (var subscription in m_Subscriptions)
            {
                m_DataCollector.Unregister(subscription.Value.Subscription);
            }
            m_Subscriptions.Clear();
        }

        #endregion // Subscription

        /// <summary>
        /// Every subscribed input gets an entry even without data, keeping StartTime NaN and both
        /// segments null. Timed data is preferred, and when it is valid the plain segment is not
        /// read. Example: a valid timed segment whose section starts at 2.5 gives StartTime 2.5,
        /// with AsyncData set and Data left null.
        /// </summary>
        public CollectedData CollectData(Section section)
        {
            CollectedData collectedData = new CollectedData();

            foreach (var subscription in m_Subscriptions)
            {
                var input = subscription.Key;
                var channelPointsIdentifier = subscription.Value.Identifier;

                var inputData = new InputData(input);
                collectedData[input] = inputData;

                IMinMaxSubscription mmsubscription = subscription.Value.Subscription as IMinMaxSubscription;
                // Unit and interval are copied before any data check, so they are filled in even
                // for inputs that have no data in this section.
                inputData.SampleData.YUnit = mmsubscription.YUnit;
                inputData.SampleData.Interval = mmsubscription.XStep;

                inputData.SampleData.StartTime = double.NaN;
                inputData.SampleData.Data = null;
                inputData.SampleData.AsyncData = null;

                AsyncDataSegment analogData = mmsubscription.DataWithTimes(section);

                if (analogData != null && analogData.Valid)
                {
                    inputData.SampleData.StartTime = analogData.Section.Start;
                    inputData.SampleData.AsyncData = analogData;
                    continue;
                }

                DataSegment data = mmsubscription.Data(section);

                if (data != null && data.Valid)
                {
                    inputData.SampleData.StartTime = data.Section.Start;
                    inputData.SampleData.Data = data;
                    continue;
                }
            }
            return collectedData;
        }

        private ISubscriptionManager m_DataCollector;
        private Dictionary<string, SubscriptionInfo> m_Subscriptions = new Dictionary<string, SubscriptionInfo>();
    }
}
