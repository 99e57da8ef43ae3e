/*
 * Subscribes to min/max-reduced data with a reduction factor of 2 and turns the returned segments
 * into plain sample arrays. Data reads a reduced waveform per segment, orders each min/max pair,
 * joins segments that continue one another, then merges what remains into one DataSegment.
 * DataWithTimes reads unreduced values with explicit time stamps and joins them the same way.
 * Creating and modifying the subscription pass the stored Interval and History to the pool entry
 * in free-running monitor mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Perception.Common.DataMgrHelper;
using Perception.Win32;
using RecordingInterface;

namespace Perception.RTFormulaDatabase.Synchronizer
{
    #region Class MinMaxSubscription

    internal class MinMaxSubscription : SubscriptionBase, IMinMaxSubscription
    {
        public MinMaxSubscription(PoolEntryEx pe, string groupName, double history, double lengthInSeconds, double interval)
            : base(pe, groupName, history, lengthInSeconds, interval)
        {
        }

        /// <summary>
        /// Returns null when no segments are available.
        /// </summary>
        public IDataSegment Segment(Section section)
        {
            var segments = Segments(section);

            if (segments != null && segments.Count > 0)
            {
                return segments[segments.Count];
            }

            return null;
        }

        /// <summary>
        /// Returns null for a null section or when no samples were read. If the joining in GetData
        /// still leaves several pieces, they are combined into one segment.
        /// </summary>
        public DataSegment Data(Section section)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("Source");
            }

            if (section == null)
            {
                return null;
            }

            var segments = Segments(section);
            var dataSegments = GetData(segments);
            if (dataSegments.Count > 0)
            {
                if (dataSegments.Count > 1)
                {
                    // Starts from a copy of the first piece's samples, so the pieces are not
                    // changed when later ones are appended.
                    DataSegment combinedSegment = null;
                    foreach (var dataSegment in dataSegments)
                    {
                        if (combinedSegment == null)
                        {
                            combinedSegment = new DataSegment(
                                dataSegment.Section.Start,
                                dataSegment.DisplayFrom,
                                dataSegment.DisplayTo,
                                dataSegment.CopySamples(0),
                                dataSegment.XStep);
                        }
                        else
                        {
                            // Continuity is tested against the combined segment's step. A piece
                            // that does not continue is only logged and dropped, so the result can
                            // cover less than was requested.
                            if (combinedSegment.IsContinuous(dataSegment.Section, combinedSegment.XStep))
                            {
                                combinedSegment.AddData(dataSegment.Section.Start, dataSegment.XStep,
                                    dataSegment.DisplayFrom, dataSegment.DisplayTo,
                                    dataSegment.CopySamples(0));
                            }
                            else
                            {
                                percLib32.PERC_LOG("eDrive",
                                    $"SubscriptionFactory::Data --> Segments are not continuous. combinedSegment.Section: {combinedSegment.Section}, segment.Section {dataSegment.Section}");
                            }
                        }
                    }

                    return combinedSegment;
                }

                // A single joined piece is returned as it is.
                return dataSegments.Last();
            }

            return null;
        }

        /// <summary>
        /// One joined segment is expected. More than one only raises a warning, and the last is
        /// returned.
        /// </summary>
        public AsyncDataSegment DataWithTimes(Section section)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("Source");
            }

            if (section == null)
            {
                return null;
            }

            var segments = Segments(section);
            var dataSegments = GetDataWithTimes(segments);
            if (dataSegments.Count > 0)
            {
                percLib32.PERC_ASSERT_WARNING(dataSegments.Count == 1, "");

                return dataSegments.Last();
            }

            return null;
        }


        /// <summary>
        /// Skips null or empty segments, failed reads, and reads whose value and time arrays differ
        /// in length. A segment is appended to the previous one when it overlaps, precedes or
        /// continues in its times; otherwise it starts a new AsyncDataSegment with its display
        /// range.
        /// </summary>
        private List<AsyncDataSegment> GetDataWithTimes(IDataSegments segments)
        {
            var dataSegments = new List<AsyncDataSegment>();

            if (segments != null)
            {
                foreach (var segment in segments)
                {
                    if (segment == null)
                    {
                        continue;
                    }

                    if (segment.NumberOfSamples < 1)
                    {
                        continue;
                    }

                    object y = null;
                    object t = null;

                    try
                    {
                        // Reads every sample from the first, unreduced (step 1), as doubles with
                        // matching time stamps.
                        segment.WaveformWithTimes(DataSourceResultType.typeDouble, 1, segment.NumberOfSamples, 1, ref y, ref t);
                    }
                    catch (COMException comEx)
                    {
                        percLib32.PERC_ASSERT_FAILURE_MSG($"MinMaxSubscription ComException: {comEx.Message} {comEx.ErrorCode:X} - requesting {segment.NumberOfSamples} samples");
                    }
                    catch (Exception ex)
                    {
                        percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
                    }

                    if (y == null || t == null)
                    {
                        continue;
                    }

                    var yy = y as double[];
                    var tt = t as double[];
                    if (yy != null && tt != null && yy.Length == tt.Length)
                    {
                        double xMin = 0d, xMax = 0d;

                        segment.DisplayRange(ref xMin, ref xMax);

                        if (dataSegments.Count > 0)
                        {
                            if (segment.RelationToPrevious == SegmentRelation.SegRelationOverlap
                                || segment.RelationToPrevious == SegmentRelation.SegRelationPreceding ||
                                dataSegments.Last().IsContinuous(tt)
                            )
                            {
                                dataSegments.Last().AddData(xMin, xMax, yy, tt);
                                continue;
                            }
                        }

                        dataSegments.Add(new AsyncDataSegment(xMin, xMax, yy, tt));
                    }
                }
            }

            return dataSegments;
        }

        /// <summary>
        /// Reads each segment reduced by ReductionFactor and flattens the min/max rows into one
        /// array. It joins the array to the previous DataSegment under the same rules as Sections,
        /// or else starts a new one.
        /// </summary>
        private List<DataSegment> GetData(IDataSegments segments)
        {
            var dataSegments = new List<DataSegment>();

            if (segments != null)
            {
                foreach (var segment in segments)
                {
                    if (segment == null)
                    {
                        continue;
                    }

                    var numberOfSamples = segment.NumberOfSamples;
                    var reductionFactor = ReductionFactor;

                    if (reductionFactor > 1)
                    {
                        // Number of reduced points, rounded up: 1001 samples with factor 2 gives
                        // 1000/2+1 = 501, and 1000 samples gives 999/2+1 = 500.
                        numberOfSamples = (segment.NumberOfSamples - 1) / reductionFactor + 1;
                    }

                    if (segment.NumberOfSamples < 1)
                    {
                        continue;
                    }

                    object waveform = null;

                    try
                    {
                        // A failure is only asserted; waveform stays null and the segment is
                        // skipped.
                        segment.Waveform(DataSourceResultType.typeDouble, 1, numberOfSamples, reductionFactor, ref waveform);
                    }
                    catch (COMException comEx)
                    {
                        percLib32.PERC_ASSERT_FAILURE_MSG($"MinMaxSubscription ComException: {comEx.Message} {comEx.ErrorCode:X} - requesting {segment.NumberOfSamples} samples");
                    }
                    catch (Exception ex)
                    {
                        percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
                    }

                    if (waveform == null)
                    {
                        continue;
                    }

                    // Only a two-dimensional double result is used; any other shape is ignored.
                    var wf = waveform as double[,];
                    if (wf != null)
                    {
                        double xMin = 0d, xMax = 0d;

                        segment.DisplayRange(ref xMin, ref xMax);

                        var wf1Dim = ConvertToOneDimension(wf);

                        if (dataSegments.Count > 0)
                        {
                            if (segment.RelationToPrevious == SegmentRelation.SegRelationOverlap
                                || segment.RelationToPrevious == SegmentRelation.SegRelationPreceding ||
                                dataSegments.Last().IsContinuous(new Section(segment.StartTime, segment.EndTime),
                                    segment.SampleInterval)
                            )
                            {
                                dataSegments.Last()
                                    .AddData(segment.StartTime, segment.SampleInterval, xMin, xMax, wf1Dim);
                                continue;
                            }
                        }

                        dataSegments.Add(new DataSegment(segment.StartTime, xMin, xMax, wf1Dim, segment.SampleInterval));
                    }
                }
            }

            return dataSegments;
        }

        /// <summary>
        /// Reads row 0 as max and row 1 as min for each column and writes two values per column,
        /// choosing which of each pair comes first from the direction of the previous values. Lower
        /// bounds other than zero are handled. Returns null for null input.
        /// </summary>
        internal static double[] ConvertToOneDimension(double[,] twoDimension)
        {
            if (twoDimension == null)
            {
                return null;
            }

            var firstDim = twoDimension.GetLowerBound(0);
            var secondDim = twoDimension.GetLowerBound(1);

            // Assumes exactly two rows, so the output holds two values per column.
            var samplesPerSegment = twoDimension.GetLength(0) * twoDimension.GetLength(1);

            var oneDimension = new double[samplesPerSegment];

            double prevMaxValue = double.NaN;
            double prevMinValue = double.NaN;
            // True means the next pair is written max first; false means min first.
            var nextMaxLargerInSeg = true;

            for (var i = 0; i < twoDimension.GetLength(1); i++)
            {
                var maxValue = twoDimension[firstDim, secondDim + i];

                var minValue = twoDimension[firstDim + 1, secondDim + i];

                // For the first column, the order comes from the next column's max: a larger next
                // max keeps max first, and otherwise the pair is swapped. For example, columns
                // (max,min) (5,1) and (3,0) write 1,5 first. A single column keeps max first.
                if (double.IsNaN(prevMaxValue) || double.IsNaN(prevMinValue))
                {
                    if (i + 1 < twoDimension.GetLength(1))
                    {
                        var nextMaxValue = twoDimension[firstDim, secondDim + i + 1];
                        var nextMinValue = twoDimension[firstDim + 1, secondDim + i + 1];

                        if (nextMaxValue > maxValue)
                        {
                            nextMaxLargerInSeg = true;
                        }
                        else
                        {
                            nextMaxLargerInSeg = false;

                            var tmp = minValue;
                            minValue = maxValue;
                            maxValue = tmp;
                        }
                    }
                }
                else
                {
                    // Keeps max first only while the max exceeds the previous pair's first value
                    // and is at least the last written value; otherwise it writes min first and
                    // switches.
                    if (nextMaxLargerInSeg)
                    {
                        if (!((maxValue > prevMaxValue) && (maxValue >= prevMinValue)))
                        {
                            var tmp = minValue;
                            minValue = maxValue;
                            maxValue = tmp;

                            nextMaxLargerInSeg = false;
                        }
                    }
                    else
                    {
                        // While the min is below the last written value, the pair stays min first.
                        // Continuing the example, 0 is below 5, so 0,3 is written, giving 1,5,0,3.
                        // Otherwise max goes first and the flag switches back.
                        if (minValue < prevMinValue)
                        {
                            var tmp = minValue;
                            minValue = maxValue;
                            maxValue = tmp;
                        }
                        else
                        {
                            nextMaxLargerInSeg = true;
                        }
                    }
                }

                oneDimension[2 * i] = maxValue;
                oneDimension[2 * i + 1] = minValue;

                // Stored as written, so prevMinValue always holds the last value placed in the
                // output.
                prevMaxValue = maxValue;
                prevMinValue = minValue;
            }


            return oneDimension;
        }

        /// <summary>
        /// Each reduced step yields a min/max pair; XStep in the base also scales by this value.
        /// </summary>
        protected override int ReductionFactor { get { return 2; } }

        /// <summary>
        /// Applies the current Interval and History to the live subscription and does nothing when
        /// stopped. The first argument, 1000, equals ReductionFactor * 500 used at creation.
        /// </summary>
        protected override void ModifySubScriptionInternal(PoolEntryEx subscription)
        {
            if (subscription == null)
            {
                return;
            }

            subscription.ModifyMinMaxSubscription(1000, MonitorTriggerMode.eMonitorFreeRunning, Interval, 0, History);
        }

        /// <summary>
        /// Returns null without an entry. Otherwise it requests a free-running min/max subscription
        /// of ReductionFactor * 500 (1000) with the stored Interval and History.
        /// </summary>
        protected override PoolEntryEx CreateSubscriptionInternal(PoolEntryEx poolEntry)
        {
            if (poolEntry == null)
            {
                return null;
            }

            return poolEntry.SubscribeMinMax(ReductionFactor * 500, Interval, MonitorTriggerMode.eMonitorFreeRunning, 0, History);
        }
    }

    #endregion
}
