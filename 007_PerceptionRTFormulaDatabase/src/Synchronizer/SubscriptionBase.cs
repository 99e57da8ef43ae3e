/*
 * Wraps one pool entry as a reference-counted live subscription whose data can be read while it is
 * started. The constructor hooks the entry's rename, type, property, data-source and info events.
 * Start asks the derived class to create the concrete subscription and hooks its data-added
 * events; Stop unhooks and cancels it. Segments reads raw segments from the current data source,
 * and Sections merges their time spans into contiguous sections. A data-source change while
 * started rebuilds the subscription, and Release disposes the object when the count reaches zero,
 * which also stops it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Perception.Common.DataMgrHelper;
using Perception.Win32;
using RecordingInterface;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    #region Class SubscriptionBase

    /// <summary>
    /// Derived classes supply the reduction factor and decide how the subscription is created and
    /// modified; the base keeps the state, reference count and event wiring.
    /// </summary>
    internal abstract class SubscriptionBase : ISubscriptionBase
    {
        #region Fields

        private readonly object m_DatasourceLock = new object();
        /// <summary>
        /// The entry given to the constructor; it is owned here and disposed in Dispose(true).
        /// </summary>
        private PoolEntryEx m_PoolEntry;

        /// <summary>
        /// Set by Start from m_PoolEntry and null while stopped. Hook and UnHook compare against
        /// this field to choose which events to wire, so it must be assigned before Hook and still
        /// be set when UnHook runs.
        /// </summary>
        private PoolEntryEx m_Subscription;
        /// <summary>
        /// Cached source of m_Subscription; it is cleared on cancel and refilled lazily by
        /// GetDataSource.
        /// </summary>
        private IDataSrc m_DataSource;
        private bool m_Disposed;
        private bool m_Disposing;
        private bool m_Started;
        /// <summary>
        /// Starts at 1 so the creator holds the first reference without calling AddRef.
        /// </summary>
        private int m_RefCount = 1;

        #endregion


        #region Abstract

        protected abstract int ReductionFactor { get; }


        protected abstract PoolEntryEx CreateSubscriptionInternal(PoolEntryEx poolEntry);

        protected abstract void ModifySubScriptionInternal(PoolEntryEx subscription);

        #endregion


        #region Constructors

        /// <summary>
        /// history, length and interval are only stored here; derived classes pass them to the
        /// subscription when Start or SetLength runs. Only the pool entry's own events are hooked
        /// now, so data events arrive only after Start.
        /// </summary>
        protected SubscriptionBase(PoolEntryEx pe, string groupName, double history, double length, double interval)
        {
            m_PoolEntry = pe;
            Name = m_PoolEntry.Name;
            GroupName = groupName;
            History = history;
            Length = length;
            Interval = interval;
            Hook(m_PoolEntry);
        }

        /// <summary>
        /// The finalizer passes false, so it only clears the handlers and never touches the pool
        /// entry or subscription.
        /// </summary>
        ~SubscriptionBase()
        {
            Dispose(false);
        }

        #endregion


        #region Events

        public event DataAddedEventHandler DataAdded;
        public event EntryRenamedEventHandler EntryRenamed;

        #endregion


        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected bool IsDisposed
        {
            get { return m_Disposed; }
        }

        protected bool IsDisposing
        {
            get { return m_Disposing; }
        }

        /// <summary>
        /// A second call returns at once. Handlers are cleared first so no DataAdded or
        /// EntryRenamed is raised during teardown. With disposing true it unhooks and disposes the
        /// pool entry, then Stop cancels any subscription.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            m_Disposing = true;

            DataAdded = null;
            EntryRenamed = null;

            if (disposing)
            {
                UnHook(m_PoolEntry);
                m_PoolEntry.Dispose();

                Stop();
            }

            m_Disposed = true;
            m_Disposing = false;
        }

        #endregion


        #region Internals

        public double SampleRate { get; set; }

        public string Name { get; private set; }
        public string GroupName { get; private set; }

        /// <summary>
        /// Time between reduced points: ReductionFactor divided by the rate. For example, factor 2
        /// at 1000 samples/s gives 0.002. With no rate set (0) it falls back to 1.0.
        /// </summary>
        public double XStep
        {
            get { return SampleRate > 0 ? ReductionFactor / SampleRate : 1.0; }
        }

        protected double Length { get; set; }

        protected double Interval { get; set; }

        protected double History { get; set; }

        #region Protected

        /// <summary>
        /// Asserts that the object is still alive (count above zero) before adding a reference.
        /// </summary>
        public void AddRef()
        {
            percLib32.PERC_ASSERT_ERROR(m_RefCount > 0, "");
            System.Threading.Interlocked.Increment(ref m_RefCount);
        }

        /// <summary>
        /// Returns true only for the call that drops the count to zero, after that call has
        /// disposed the object.
        /// </summary>
        public bool Release()
        {
            var refCount = System.Threading.Interlocked.Decrement(ref m_RefCount);
            if (refCount == 0)
            {
                Dispose();
            }

            return refCount == 0;
        }

        /// <summary>
        /// Starting twice does nothing. The lock serialises this with Stop and the
        /// data-source-changed handler, which also rebuild m_Subscription. CreateSubscription must
        /// assign m_Subscription before Hook so that Hook wires the data events.
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                if (m_Started)
                {
                    return;
                }

                m_Started = true;
                CreateSubscription();
                Hook(m_Subscription);
            }
        }

        /// <summary>
        /// UnHook must run before CancelSubscription nulls m_Subscription; otherwise UnHook would
        /// see null and leave the handlers attached.
        /// </summary>
        public void Stop()
        {
            lock (this)
            {
                if (!m_Started)
                {
                    return;
                }

                m_Started = false;

                UnHook(m_Subscription);
                CancelSubscription();
            }
        }

        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// A segment joins the last section when the source marks it as overlapping or preceding,
        /// or when it continues that section at its sample interval; otherwise it starts a new
        /// section. Returns an empty list when no data is available.
        /// </summary>
        public List<Section> Sections(Section timespan)
        {
            var list = new List<Section>();

            var segments = Segments(timespan);
            if (segments != null)
            {
                foreach (var segment in segments)
                {
                    var section = new Section(segment.StartTime, segment.EndTime);
                    if (list.Count > 0)
                    {
                        if (segment.RelationToPrevious == SegmentRelation.SegRelationOverlap
                            || segment.RelationToPrevious == SegmentRelation.SegRelationPreceding ||
                            list.Last().IsContinuous(section, segment.SampleInterval)
                        )
                        {
                            list.Last().Continue(section, segment.SampleInterval);
                            continue;
                        }
                    }

                    list.Add(section);
                }
            }

            return list;
        }

        /// <summary>
        /// Throws once disposed. Returns null when stopped (no data source), when the source throws
        /// (the exception is only asserted), or when the result is not IDataSegments.
        /// </summary>
        public IDataSegments Segments(Section section)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SubscriptionBase " + Name);
            }

            object segments = null;

            var dataSource = GetDataSource();
            if (dataSource != null)
            {
                try
                {
                    dataSource.Data(section.Start, section.End, ref segments);
                }
                catch (Exception e)
                {
                    percLib32.PERC_ASSERT_FAILURE_EXCEPTION(e);
                }
            }

            return segments as IDataSegments;
        }

        /// <summary>
        /// Stores the new values and forwards them to the live subscription; the derived override
        /// ignores a null subscription when stopped.
        /// </summary>
        public void SetLength(double timesliceLength, double interval)
        {
            Length = timesliceLength;
            Interval = interval;

            ModifySubScriptionInternal(m_Subscription);
        }

        #endregion

        /// <summary>
        /// Truncates toward zero, e.g. 1000 samples/s for 2.5 s gives 2500, and 44.1 for 1.5 s
        /// gives 66.
        /// </summary>
        protected static int GetBufferSize(double samplesPerSecond, double bufferLengthInSeconds)
        {
            return (int) (samplesPerSecond*bufferLengthInSeconds);
        }

        #endregion


        #region NonPublics

        #region Subscription

        /// <summary>
        /// Does nothing without a pool entry. It asserts that both the subscription and its data
        /// source exist, but carries on with nulls if they do not.
        /// </summary>
        private void CreateSubscription()
        {
            if (m_PoolEntry == null)
            {
                return;
            }

            m_Subscription = CreateSubscriptionInternal(m_PoolEntry);
            percLib32.PERC_ASSERT_ERROR(m_Subscription != null, "");
            if (m_Subscription != null)
            {
                m_DataSource = m_Subscription.DataSource;
                percLib32.PERC_ASSERT_ERROR(m_DataSource != null, "");
            }
        }

        /// <summary>
        /// Cancels at the source before disposing, then clears both fields so GetDataSource returns
        /// null until the next start.
        /// </summary>
        private void CancelSubscription()
        {
            if (m_Subscription != null)
            {
                m_Subscription.CancelSubscription();
                m_Subscription.Dispose();
                m_Subscription = null;
                m_DataSource = null;
            }
        }

        /// <summary>
        /// The subscription gets the data-added and property events; the pool entry gets the
        /// rename, type, property, data-source and info events. Identity with m_Subscription
        /// decides which set applies.
        /// </summary>
        private void Hook(PoolEntryEx entry)
        {
            if (entry == null)
            {
                return;
            }

            if (entry == m_Subscription)
            {
                entry.OnDataAdded += PoolEntry_OnDataAdded;
                entry.OnPropertiesChanged += PoolEntry_OnPropertiesChanged;
            }
            else
            {
                entry.OnEntryRenamed += PoolEntry_OnEntryRenamed;
                entry.OnEntryTypeChanged += PoolEntry_OnEntryTypeChanged;
                entry.OnPropertiesChanged += PoolEntry_OnPropertiesChanged;
                entry.OnDataSourceChanged += PoolEntry_OnDataSourceChanged;
                entry.OnInfoChanged += PoolEntry_OnInfoChanged;
            }
        }

        /// <summary>
        /// Must mirror Hook exactly and be called while m_Subscription still refers to the entry.
        /// </summary>
        private void UnHook(PoolEntryEx entry)
        {
            if (entry == null)
            {
                return;
            }

            if (entry == m_Subscription)
            {
                entry.OnDataAdded -= PoolEntry_OnDataAdded;
                entry.OnPropertiesChanged -= PoolEntry_OnPropertiesChanged;
            }
            else
            {
                entry.OnEntryRenamed -= PoolEntry_OnEntryRenamed;
                entry.OnEntryTypeChanged -= PoolEntry_OnEntryTypeChanged;
                entry.OnPropertiesChanged -= PoolEntry_OnPropertiesChanged;
                entry.OnDataSourceChanged -= PoolEntry_OnDataSourceChanged;
                entry.OnInfoChanged -= PoolEntry_OnInfoChanged;
            }
        }


        /// <summary>
        /// Turns the reported time range into a Section and raises DataAdded.
        /// </summary>
        private void PoolEntry_OnDataAdded(PoolEntryEx sender, double startTime, double endTime)
        {
            if (IsDisposed)
            {
                return;
            }

            OnDataAdded(new Section(startTime, endTime));
        }

        private bool IsDataSourceExplicit(PoolEntryEx poolEntryEx)
        {
            if (poolEntryEx == null) return false;
            var source = poolEntryEx.DataSource;
            return source != null && source.TimeInfo == DataSourceTimeInfo.eDataSourceExplicitTimeMap;
        }

        /// <summary>
        /// Read from the pool entry's source, not the subscription, so it works while stopped;
        /// empty when the entry or its source is missing.
        /// </summary>
        public string YUnit
        {
            get
            {
                var poolEntry = m_PoolEntry;
                if (poolEntry==null) return string.Empty;
                var ds = poolEntry.DataSource;
                if (ds==null) return string.Empty;
                return ds.YUnit;
            }
        }

        /// <summary>
        /// While started, the old subscription is unhooked and cancelled, and a new one is created
        /// from the same pool entry and hooked, so later reads use the new source. When stopped
        /// nothing happens; the next Start picks up the new source.
        /// </summary>
        private void PoolEntry_OnDataSourceChanged(PoolEntryEx sender)
        {
            if (IsDisposed)
            {
                return;
            }

            lock (this)
            {
                if (m_Started)
                {
                    UnHook(m_Subscription);

                    CancelSubscription();
                    CreateSubscription();

                    Hook(m_Subscription);
                }
            }
        }

        /// <summary>
        /// Name is updated before EntryRenamed is raised, so handlers already see the new name.
        /// </summary>
        private void PoolEntry_OnEntryRenamed(PoolEntryEx sender, string newName)
        {
            if (IsDisposed)
            {
                return;
            }

            Name = newName;
            OnEntryRenamed(newName);
        }

        private void PoolEntry_OnEntryTypeChanged(PoolEntryEx sender, DataSrcManager.PoolEntryType newType)
        {
            if (IsDisposed)
            {
                return;
            }
        }

        private void PoolEntry_OnInfoChanged(PoolEntryEx sender, DataSrcManager.DataSourceInformationMaskItem mask)
        {
            if (IsDisposed)
            {
                return;
            }
        }

        private void PoolEntry_OnPropertiesChanged(PoolEntryEx sender)
        {
            if (IsDisposed)
            {
                return;
            }
        }

        #endregion


        private void OnDataAdded(Section section)
        {
            if (DataAdded != null)
            {
                DataAdded(this, section);
            }
        }

        private void OnEntryRenamed(string newName)
        {
            if (EntryRenamed != null)
            {
                EntryRenamed(this, newName);
            }
        }

        #endregion

        #region Privates

        /// <summary>
        /// Refills the cached source from the current subscription on first use; null while
        /// stopped.
        /// </summary>
        private IDataSrc GetDataSource()
        {
            lock (this)
            {
                if (m_DataSource == null)
                {
                    if (m_Subscription != null)
                    {
                        m_DataSource = m_Subscription.DataSource;
                    }
                }

                return m_DataSource;
            }
        }

        #endregion
    }

    #endregion
}
