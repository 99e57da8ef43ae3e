// Stand-in for the data manager's data pool: named entries of time-stamped samples. Whoever
// produces data (e.g. a running acquisition) adds samples with AddSamples; a min/max subscription
// of an entry raises OnDataAdded for each block added and reads the entry's samples.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RecordingInterface;

namespace Perception.Common.DataMgrHelper
{
	public delegate void PoolEntryDataAddedDelegate(PoolEntryEx sender, double startTime, double endTime);
	public delegate void PoolEntryDelegate(PoolEntryEx sender);
	public delegate void PoolEntryRenamedDelegate(PoolEntryEx sender, string newName);
	public delegate void PoolEntryTypeChangedDelegate(PoolEntryEx sender, DataSrcManager.PoolEntryType newType);
	public delegate void PoolEntryInfoChangedDelegate(PoolEntryEx sender, DataSrcManager.DataSourceInformationMaskItem mask);

	public class PoolEntryEx : IDisposable
	{
		private class PoolData : IDataSrc
		{
			public readonly List<double> Times = new List<double>();
			public readonly List<double> Values = new List<double>();
			public string Unit = string.Empty;
			public event Action<double, double> Added;

			public void Add(double[] times, double[] values)
			{
				lock (this)
				{
					Times.AddRange(times);
					Values.AddRange(values);
				}
				if (times.Length > 0)
					Added?.Invoke(times[0], times[times.Length - 1]);
			}

			public void Data(double startTime, double endTime, ref object segments)
			{
				lock (this)
				{
					List<int> indexes = Enumerable.Range(0, Times.Count).Where(i => Times[i] >= startTime && Times[i] <= endTime).ToList();
					segments = new Segments(indexes.Count == 0 ? new List<Segment>() : new List<Segment> { new Segment(indexes.Select(i => Times[i]).ToArray(), indexes.Select(i => Values[i]).ToArray()) });
				}
			}

			public DataSourceTimeInfo TimeInfo { get { return DataSourceTimeInfo.eDataSourceExplicitTimeMap; } }

			public string YUnit { get { return Unit; } }
		}

		private class Segments : IDataSegments
		{
			private readonly List<Segment> m_Segments;
			public Segments(List<Segment> segments) { m_Segments = segments; }
			public int Count { get { return m_Segments.Count; } }
			public IDataSegment this[int index] { get { return m_Segments[index - 1]; } }
			public IEnumerator<IDataSegment> GetEnumerator() { return m_Segments.Cast<IDataSegment>().GetEnumerator(); }
			IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		}

		private class Segment : IDataSegment
		{
			private readonly double[] m_Times;
			private readonly double[] m_Values;

			public Segment(double[] times, double[] values)
			{
				m_Times = times;
				m_Values = values;
			}

			public int NumberOfSamples { get { return m_Values.Length; } }

			public double StartTime { get { return m_Times.Length > 0 ? m_Times[0] : 0.0; } }

			public double SampleInterval { get { return m_Times.Length > 1 ? (m_Times[m_Times.Length - 1] - m_Times[0]) / (m_Times.Length - 1) : 0.0; } }

			public double EndTime { get { return m_Times.Length > 0 ? m_Times[m_Times.Length - 1] + SampleInterval : 0.0; } }

			public SegmentRelation RelationToPrevious { get { return SegmentRelation.SegRelationNone; } }

			public void DisplayRange(ref double xMin, ref double xMax)
			{
				xMin = m_Times.Length > 0 ? m_Times[0] : 0.0;
				double step = m_Times.Length > 1 ? m_Times[1] - m_Times[0] : 0.0;
				xMax = m_Times.Length > 0 ? m_Times[m_Times.Length - 1] + step : 0.0;
			}

			public void Waveform(DataSourceResultType type, int first, int count, int step, ref object values)
			{
				List<double> result = new List<double>();
				for (int n = 0; n < count; n++)
				{
					int start = first - 1 + n * step;
					if (start >= m_Values.Length)
						break;
					if (step <= 1)
					{
						result.Add(m_Values[start]);
						continue;
					}
					IEnumerable<double> block = m_Values.Skip(start).Take(step);
					result.Add(block.Min());
					result.Add(block.Max());
				}
				values = result.ToArray();
			}

			public void WaveformWithTimes(DataSourceResultType type, int first, int count, int step, ref object values, ref object times)
			{
				IEnumerable<int> indexes = Enumerable.Range(0, count).Select(n => first - 1 + n * Math.Max(1, step)).Where(i => i < m_Values.Length).ToList();
				values = indexes.Select(i => m_Values[i]).ToArray();
				times = indexes.Select(i => m_Times[i]).ToArray();
			}
		}

		private static readonly Dictionary<string, PoolData> s_Pool = new Dictionary<string, PoolData>(StringComparer.OrdinalIgnoreCase);

		private readonly PoolData m_Data;
		private readonly bool m_IsSubscription;

		private PoolEntryEx(string name, PoolData data, bool isSubscription)
		{
			Name = name;
			m_Data = data;
			m_IsSubscription = isSubscription;
			if (m_IsSubscription)
				m_Data.Added += OnAdded;
		}

		/// <summary>Adds samples to the named entry (creating it), telling its subscriptions.</summary>
		public static void AddSamples(string name, double[] times, double[] values, string unit = null)
		{
			PoolData data;
			lock (s_Pool)
			{
				if (!s_Pool.TryGetValue(name, out data))
					s_Pool.Add(name, data = new PoolData());
			}
			if (unit != null)
				data.Unit = unit;
			data.Add(times, values);
		}

		/// <summary>The entry of this name; the entry exists from the first request or sample on.</summary>
		public static PoolEntryEx GetPoolEntry(string name)
		{
			PoolData data;
			lock (s_Pool)
			{
				if (!s_Pool.TryGetValue(name, out data))
					s_Pool.Add(name, data = new PoolData());
			}
			return new PoolEntryEx(name, data, false);
		}

		/// <summary>The number of live subscriptions of the named entry.</summary>
		public static int SubscriptionCount(string name)
		{
			lock (s_Pool)
			{
				PoolData data;
				return s_Pool.TryGetValue(name, out data) ? s_Subscriptions.Count(s => s.m_Data == data) : 0;
			}
		}

		private static readonly List<PoolEntryEx> s_Subscriptions = new List<PoolEntryEx>();

		public string Name { get; private set; }

		public IDataSrc DataSource { get { return m_Data; } }

		public double Interval { get; private set; }

		public double History { get; private set; }

		public PoolEntryEx SubscribeMinMax(int points, double interval, MonitorTriggerMode mode, int trigger, double history)
		{
			PoolEntryEx subscription = new PoolEntryEx(Name, m_Data, true) { Interval = interval, History = history };
			lock (s_Pool)
			{
				s_Subscriptions.Add(subscription);
			}
			return subscription;
		}

		public void ModifyMinMaxSubscription(int points, MonitorTriggerMode mode, double interval, int trigger, double history)
		{
			Interval = interval;
			History = history;
			OnPropertiesChanged?.Invoke(this);
		}

		public void CancelSubscription()
		{
			m_Data.Added -= OnAdded;
			lock (s_Pool)
			{
				s_Subscriptions.Remove(this);
			}
		}

		private void OnAdded(double startTime, double endTime)
		{
			OnDataAdded?.Invoke(this, startTime, endTime);
		}

		public event PoolEntryDataAddedDelegate OnDataAdded;
		public event PoolEntryDelegate OnPropertiesChanged;
		public event PoolEntryRenamedDelegate OnEntryRenamed;
		public event PoolEntryTypeChangedDelegate OnEntryTypeChanged;
		public event PoolEntryDelegate OnDataSourceChanged;
		public event PoolEntryInfoChangedDelegate OnInfoChanged;

		public void Dispose()
		{
			if (m_IsSubscription)
				CancelSubscription();
		}
	}
}
