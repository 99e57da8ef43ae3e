/*
 * Keeps one shared subscription per source name, counts its users, and turns the data chunks those
 * subscriptions report into time sections that all sources of a group cover. Callers create
 * subscriptions through SubscribeMinMax, then Start hooks DataAdded on each one. Every chunk is
 * snapped to the sample grid and merged into the per-source interval table m_SourceTimes. Once
 * every non-excluded subscription of the chunk's group has an interval, the overlap of those
 * intervals is raised through DataAvailable and the covered intervals are reset. Two locks guard
 * the state: m_Subscriptions for the subscription table and m_SourceTimes for the interval table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    internal class SubscriptionManager : ISubscriptionManager, IDisposable
    {
        /// <summary>
        /// Raised with the common section of one group and that group's name, after the interval
        /// lock is released; all handlers are dropped on dispose.
        /// </summary>
        internal event DataAvailableEventHandler DataAvailable;
        private void OnDataAvailable(Section section, string groupName)
        {
            if (DataAvailable != null)
            {
                DataAvailable.Invoke(this, section, groupName);
            }
        }

        private ISubscriptionFactory m_Factory;
        /// <summary>
        /// Keyed by source name; each name maps to one shared subscription whose users are counted
        /// through AddRef and Release.
        /// </summary>
        private Dictionary<string, ISubscriptionBase> m_Subscriptions = new Dictionary<string, ISubscriptionBase>();
        /// <summary>
        /// Names of subscriptions that still deliver data but take no part in section building,
        /// GetSourceSections or the all-available check.
        /// </summary>
        private List<string> m_ExcludedSubscriptions = new List<string>();
        /// <summary>
        /// Latest snapped interval per delivering subscription, keyed by the sender object; the
        /// DataAdded handler fills it and the GetAllDataSection overloads read it.
        /// </summary>
        private Dictionary<object, Section> m_SourceTimes = new Dictionary<object, Section>();
        /// <summary>
        /// Gap in seconds after which a new chunk no longer extends a source's stored interval; it
        /// is also handed to the factory for each new subscription.
        /// </summary>
        private double m_MaxHistory;
        private double m_SubscriptionLength;
        private double m_SubscriptionInterval;
        internal SubscriptionManager(ISubscriptionFactory factory, double maxHistory = 10.0f)
        {
            m_Factory = factory;
            // Defaults until ModifySubscriptionLength runs: a slice length of 0.1 and an interval
            // of 1, both passed to every subscription the factory creates.
            m_SubscriptionLength = 0.1;
            m_SubscriptionInterval = 1;
            m_MaxHistory = maxHistory;
        }

        /// <summary>
        /// The finalizer path runs Dispose(false), which still removes all subscriptions but skips
        /// Stop.
        /// </summary>
        ~SubscriptionManager()
        {
            Perception.Win32.percLib32.PERC_ASSERT_FAILURE_MSG("~SubscriptionManager");
            Dispose(false);
        }
         #region IDiposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool m_Disposed = false;
        private bool m_Disposing = false;
        protected bool IsDisposed { get { return m_Disposed; } }
        protected bool IsDisposing { get { return m_Disposing; } }
        /// <summary>
        /// Handlers are cleared first so no DataAvailable fires during teardown. RemoveAll stops,
        /// closes and drops every subscription, so the later Stop only clears the interval table. A
        /// second call returns at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (m_Disposed) return;

            m_Disposing = true;

            DataAvailable = null;

            RemoveAll();

            if (disposing)
            {
                Stop();
            }

            m_Disposed = true;
            m_Disposing = false;
        }

        #endregion

        public double HistoryLength
        {
            get { return m_MaxHistory; }
        }

        public IMinMaxSubscription SubscribeMinMax(string sourceName, string groupName)
        {
            return SubscribeMinMax(sourceName, groupName, false);
        }
        /// <summary>
        /// An existing subscription of that name is reused with one more reference, whatever group
        /// or exclude flag is passed; only a newly created one records them. If a subscription of
        /// another kind already holds the name, the cast yields null and Add throws on the
        /// duplicate key.
        /// </summary>
        public IMinMaxSubscription SubscribeMinMax(string sourceName, string groupName, bool exclude)
        {
            if (IsDisposed) throw new ObjectDisposedException("SubscriptionManager");

            lock (m_Subscriptions)
            {
                var source = FindSubscription(sourceName) as IMinMaxSubscription;
                if (source != null)
                {
                    source.AddRef();
                    return source;
                }
                source = m_Factory.SubscribeMinMax(sourceName, groupName, m_MaxHistory, m_SubscriptionLength, m_SubscriptionInterval);
                if (source == null) throw new InputNotAvailableException(sourceName);
                // New subscriptions take the rate last set through SampleRate, and the setter
                // pushes to existing ones, so either call order gives every subscription the same
                // rate.
                source.SampleRate = m_SampleRate;
                m_Subscriptions.Add(sourceName, source);
                if(exclude) m_ExcludedSubscriptions.Add(sourceName);
                return source;
            }
        }

        private ISubscriptionBase FindSubscription(string sourceName)
        {
            lock (m_Subscriptions)
            {
                if (m_Subscriptions.ContainsKey(sourceName)) return m_Subscriptions[sourceName];
            }
            return null;
        }

        /// <summary>
        /// The entry leaves the tables only when Release returns true; otherwise it stays shared. A
        /// subscription not in the table is still released.
        /// </summary>
        public void Unregister(ISubscriptionBase subscription)
        {
            if (IsDisposed) throw new ObjectDisposedException("SubscriptionManager");

            if (subscription == null) return;

            bool removed = false;
            lock (m_Subscriptions)
            {
                if (subscription.Release())
                {
                    foreach (var keyValue in m_Subscriptions)
                    {
                        if (keyValue.Value == subscription)
                        {
                            m_Subscriptions.Remove(keyValue.Key);
                            m_ExcludedSubscriptions.Remove(keyValue.Key);
                            removed = true;
                            // Leaving the loop at once is required, because continuing to
                            // enumerate the dictionary after Remove throws.
                            break;
                        }
                    }
                }
            }
            if (removed)
            {
                lock (m_SourceTimes)
                {
                    m_SourceTimes.Remove(subscription);
                }
            }
        }

        /// <summary>
        /// Returns one section list per non-excluded subscription, in table order, as each
        /// subscription gives it for timespan.
        /// </summary>
        public List<List<Section>> GetSourceSections(Section timespan)
        {
            List<List<Section>> ret = new List<List<Section>>();
            lock (m_Subscriptions)
            {
                foreach (var source in m_Subscriptions)
                {
                    if (!m_ExcludedSubscriptions.Contains(source.Key))
                    {
                        var sections = source.Value.Sections(timespan);
                        ret.Add(sections);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Stale intervals are dropped, then m_MaxXStep becomes the largest XStep over all
        /// subscriptions before any handler is hooked; the handler and the section builders snap
        /// with it. With no subscriptions it stays double.MinValue.
        /// </summary>
        internal void Start()
        {
            if (IsDisposed) throw new ObjectDisposedException("SubscriptionManager");

            lock (m_SourceTimes)
            {
                m_SourceTimes.Clear();
            }
            lock (m_Subscriptions)
            {
                m_MaxXStep = double.MinValue;
                foreach (var subscription in m_Subscriptions)
                {
                    m_MaxXStep = Math.Max(m_MaxXStep, subscription.Value.XStep);
                    subscription.Value.DataAdded += subscription_DataAdded;
                    subscription.Value.Start();
                }
            }
        }
        /// <summary>
        /// Returns the span from the earliest start to the latest end over all sources, snapped and
        /// widened by half the largest step, then empties the whole table. Example with step 0.01
        /// and intervals 1.00–1.20 and 1.05–1.30: vstart 1.00, vend2 1.30, result 0.995 to 1.305.
        /// An empty table gives null.
        /// </summary>
        internal Section GetAllDataSection()
        {
            Section value = null;

            lock (m_SourceTimes)
            {
                double vstart = double.MaxValue;
                double vstart2 = double.MinValue;
                double vend = double.MaxValue;
                double vend2 = double.MinValue;

                if (m_SourceTimes.Count > 0)
                {
                    foreach (var keyValue in m_SourceTimes)
                    {
                        Section interval = keyValue.Value;
                        vstart = Math.Min(interval.Start, vstart);
                        vstart2 = Math.Max(interval.Start, vstart2);
                        vend = Math.Min(interval.End, vend);
                        vend2 = Math.Max(interval.End, vend2);
                    }

                    if (!double.IsNaN(vend2) && !double.IsNaN(vstart))
                    {
                        double endSnapped = Utils.SnapToSample(vstart, m_MaxXStep);
                        double xval = Utils.SnapToSample(vend2, m_MaxXStep);
                        value = new Section(endSnapped - 0.5 * m_MaxXStep, xval + 0.5 * m_MaxXStep);
                    }
                }
                ClearSourceTimes();
            }
            return value;
        }
        /// <summary>
        /// Same union span, but only over sources of groupName and skipping NaN bounds; null unless
        /// some start lies before the latest end. Nothing is cleared wholesale: only intervals of
        /// this group ending at or before the result are reset.
        /// </summary>
        internal Section GetAllDataSection(string groupName)
        {
            Section value = null;

            lock (m_SourceTimes)
            {
                double vstart = double.MaxValue;
                double vstart2 = double.MinValue;
                double vend = double.MaxValue;
                double vend2 = double.MinValue;

                if (m_SourceTimes.Count > 0)
                {
                    foreach (var keyValue in m_SourceTimes)
                    {
                        if (string.Equals((keyValue.Key as ISubscriptionBase)?.GroupName, groupName))
                        {
                            var interval = keyValue.Value;
                            if (!double.IsNaN(interval.Start))
                            {
                                vstart = Math.Min(interval.Start, vstart);
                                vstart2 = Math.Max(interval.Start, vstart2);
                            }
                            if (!double.IsNaN(interval.End))
                            {
                                vend = Math.Min(interval.End, vend);
                                vend2 = Math.Max(interval.End, vend2);
                            }
                        }
                    }

                    if (vstart < vend2)
                    {
                        double endSnapped = Utils.SnapToSample(vstart, m_MaxXStep);
                        double xval = Utils.SnapToSample(vend2, m_MaxXStep);
                        value = new Section(endSnapped - 0.5 * m_MaxXStep, xval + 0.5 * m_MaxXStep);
                    }
                }
                ClearSourceTimes(value, groupName);
            }
            return value;
        }
        /// <summary>
        /// Snaps the chunk with the sender's own step (m_MaxXStep when the sender is not a
        /// subscription), merges it into that sender's interval and, once the whole group has
        /// delivered, builds the overlap section.
        /// </summary>
        private void subscription_DataAdded(object sender, Section addedSection)
        {
            Section eventSection = null;
            var subscription = sender as ISubscriptionBase;

            double xstep = m_MaxXStep;
            if (subscription != null) xstep = subscription.XStep;

            Section interval = new Section(
                Utils.SnapToSample(addedSection.Start, xstep),
                Utils.SnapToSample(addedSection.End, xstep));
            lock (m_SourceTimes)
            {
                lock (m_Subscriptions)
                {
                    if (m_ExcludedSubscriptions.Contains(subscription.Name)) return;
                }
                if (!m_SourceTimes.ContainsKey(sender))
                {
                    m_SourceTimes[sender] = interval;
                }
                else
                {
                    var existingInterval = m_SourceTimes[sender];

                    // A start at least m_MaxHistory plus half a step past the stored start is
                    // treated as a fresh start: the whole table, other groups included, is
                    // emptied. Example with history 10, step 0.01 and stored start 2.0: a chunk
                    // starting at 12.005 or later does this.
                    if (interval.Start >= existingInterval.Start + m_MaxHistory + 0.5 * m_MaxXStep)
                    {
                        ClearSourceTimes();
                        m_SourceTimes[sender] = interval;
                    }
                    else
                    {
                        // A chunk starting at or after the stored end goes to Continue on the
                        // stored interval; an earlier start replaces the stored interval outright.
                        if (interval.Start >= existingInterval.End)
                            existingInterval.Continue(interval, xstep, true);
                        else
                            m_SourceTimes[sender] = interval;
                    }
                }

                // The overlap runs from the latest start to the earliest end within the group.
                // Example with step 0.01, slice length 0.1 and intervals 1.00–1.20 and 1.05–1.30:
                // start 1.05, end 1.20, width 0.15 meets 0.1 minus ten steps, giving 1.045 to
                // 1.205.
                if (AllSubscriptionsAvailable(subscription))
                {
                    double vstart = double.MaxValue;
                    double vstart2 = double.MinValue;
                    double vend = double.MaxValue;
                    double vend2 = double.MinValue;
                    var groupName = subscription?.GroupName;
                    foreach (var keyValue in m_SourceTimes)
                    {
                        var keyGroupName = (keyValue.Key as ISubscriptionBase)?.GroupName;
                        if (string.Equals(groupName, keyGroupName))
                        {
                            var itv = keyValue.Value;

                            vstart = Math.Min(itv.Start, vstart);
                            vstart2 = Math.Max(itv.Start, vstart2);
                            vend = Math.Min(itv.End, vend);
                            vend2 = Math.Max(itv.End, vend2);
                        }
                    }

                    if (!double.IsNaN(vend) && !double.IsNaN(vstart2))
                    {
                        double endSnapped = Utils.SnapToSample(vstart2, m_MaxXStep);
                        double vxend = Utils.SnapToSample(vend, m_MaxXStep);
                        // The ten-step allowance lets a section somewhat shorter than the slice
                        // length still be reported.
                        if (vxend - endSnapped >= m_SubscriptionLength - 10.0 * m_MaxXStep)
                        {
                            eventSection = new Section(endSnapped - 0.5 * m_MaxXStep, vxend + 0.5 * m_MaxXStep);
                        }
                    }
                }
                // Resetting the covered intervals makes the next event wait for new data from the
                // group; the entries stay in the table, so the all-available check still counts
                // them.
                ClearSourceTimes(eventSection, subscription?.GroupName);
            }

            // Raised after the lock is released, so handlers run without holding m_SourceTimes.
            if (eventSection != null)
                OnDataAvailable(eventSection, subscription?.GroupName);
        }

        /// <summary>
        /// Runs with m_SourceTimes held and takes m_Subscriptions inside it. True only when every
        /// non-excluded subscription of the same group has an entry in the interval table; a null
        /// subscription gives false.
        /// </summary>
        private bool AllSubscriptionsAvailable(ISubscriptionBase subscription)
        {
            if (subscription == null) return false;

            var groupName = subscription.GroupName;
            lock (m_Subscriptions)
            {
                foreach (var keyValue in m_Subscriptions)
                {
                    var subItem = keyValue.Value;

                    if (subItem != null)
                    {
                        if (!m_ExcludedSubscriptions.Contains(subItem.Name) && string.Equals(subItem.GroupName, groupName))
                        {
                            if (!m_SourceTimes.ContainsKey(subItem))
                                return false;
                        }
                    }
                }
            }
            return true;
        }
        private void ClearSourceTimes()
        {
            m_SourceTimes?.Clear();
        }
        /// <summary>
        /// Resets, rather than removes, each interval of the group that ends at or before
        /// eventSection.End; a null section changes nothing.
        /// </summary>
        private void ClearSourceTimes(Section eventSection, string groupName)
        {
            if (eventSection != null)
            {
                foreach (var subsc in m_SourceTimes.Keys)
                {
                    if (m_SourceTimes[subsc] != null)
                    {
                        if (m_SourceTimes[subsc].End <= eventSection.End && string.Equals((subsc as ISubscriptionBase).GroupName, groupName))
                            m_SourceTimes[subsc].Reset();
                    }
                }
            }
        }

        /// <summary>
        /// Unhooks the handler before stopping each subscription, then drops all intervals;
        /// subscriptions stay in the table for a later Start.
        /// </summary>
        internal void Stop()
        {
            if (IsDisposed) throw new ObjectDisposedException("SubscriptionManager");

            lock (m_Subscriptions)
            {
                foreach (var subscription in m_Subscriptions)
                {
                    subscription.Value.DataAdded -= subscription_DataAdded;
                    subscription.Value.Stop();
                }
            }
            lock (m_SourceTimes)
            {
                m_SourceTimes.Clear();
            }
        }
        /// <summary>
        /// Stops and closes every subscription regardless of its reference count and empties both
        /// name tables; the interval table is left as it is.
        /// </summary>
        internal void RemoveAll()
        {
            lock (m_Subscriptions)
            {
                foreach (var subscription in m_Subscriptions)
                {
                    subscription.Value.DataAdded -= subscription_DataAdded;
                    subscription.Value.Stop();
                    subscription.Value.Close();
                }
                m_Subscriptions.Clear();
                m_ExcludedSubscriptions.Clear();
            }
        }
        /// <summary>
        /// Stores the new slice length and interval for subscriptions created later and pushes them
        /// to existing ones; intervals gathered under the old settings are dropped.
        /// </summary>
        internal void ModifySubscriptionLength(double timeslicelength, double interval)
        {
            lock (m_Subscriptions)
            {
                this.m_SubscriptionLength = timeslicelength;
                this.m_SubscriptionInterval = interval;

                foreach (var subscription in m_Subscriptions)
                {
                    subscription.Value.SetLength(timeslicelength, interval);
                }
            }
            lock (m_SourceTimes)
            {
                m_SourceTimes.Clear();
            }
        }

        private double m_MaxXStep;
        private double m_SampleRate;
        /// <summary>
        /// Write-only: the value is kept for subscriptions created later and pushed to existing
        /// ones under the table lock.
        /// </summary>
        public double SampleRate
        {
            set
            {
                m_SampleRate = value;
                lock (m_Subscriptions)
                {
                    foreach (var subscription in m_Subscriptions)
                    {
                        subscription.Value.SampleRate = value;
                    }
                }
            }
        }


    }
}
