/*
 * Turns the samples of several input channels into values of numerical output variables held in a
 * shared variable store. Configure creates one output per input. Process then finds a time window
 * inside the given section where every input has data and writes each output from that input's
 * asynchronous samples. GetOutput reads the results back. The window end and all values are
 * written and read under VariableStore.VariableLockObject, so a reader always sees one pass. Only
 * an explicit Dispose removes the outputs from the store; the finalizer path does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Perception.Win32;
using Perception.FormulaDatabase;

namespace Perception.RTFormulaDatabase.Synchronizer
{
	class Synchronizer : IDisposable
	{
        IVariableStore m_VariableStore;
        string m_BlockName;
        string m_DataSourceRootName;
        /// <summary>
        /// Keyed by the full input name; FillValue finds an input's output through this key, while
        /// the store variable itself carries only the last dotted segment.
        /// </summary>
        Dictionary<string, OutputVariableBase> m_OutputVariables = new Dictionary<string, OutputVariableBase>();
        /// <summary>
        /// Time the current values belong to; NaN until the first Process and again after a clear
        /// or remove.
        /// </summary>
        double m_dValuesTimeStamp = double.NaN;

        public Synchronizer(string blockName, string dataSourceRootName, IVariableStore variableStore)
        {
            m_BlockName = blockName;
            m_DataSourceRootName = dataSourceRootName;
            m_VariableStore = variableStore;
        }

        #region IDisposable

        ~Synchronizer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (disposing)
                RemoveOutputVariables();
        }

        #endregion

        public void Configure(IEnumerable<Variable> inputs)
        {
            if (m_VariableStore == null)
                return;

            foreach (Variable input in inputs)
            {
                // Already configured inputs are skipped, so Configure can be called again with an
                // overlapping list and only adds the new ones.
                if (input.Name != null && m_OutputVariables.ContainsKey(input.Name))
                    continue;

                // For example, the input "Group.Sub.Speed" gets a store variable named "Speed" in
                // block m_BlockName.
                string outputSourceName = input.Name?.Split('.').Last();

                // Inputs flagged CreateDataSource get no output, and FillValue later ignores them
                // because their name is not a key.
                if (!string.IsNullOrEmpty(outputSourceName) && !input.CreateDataSource)
                    m_OutputVariables.Add(input.Name, m_VariableStore.CreateNumericalVariable(m_BlockName, outputSourceName));
            }
        }

        public void Process(Section section, IEnumerable<InputData> data, bool averageValues)
        {
            double highestMatchingSampleTime = double.NaN;
            double lowestMatchingSampleTime = double.NaN;

            GetHighestAndLowestMatchingSampleTime(section, data, out highestMatchingSampleTime, out lowestMatchingSampleTime);

            // With no common sample time, the window end falls back to the section end (NaN for a
            // null section) and the start stays NaN. Averaging then yields NaN, while latest-value
            // mode looks up the section end.
            if (double.IsNaN(highestMatchingSampleTime))
                highestMatchingSampleTime = section?.End ?? double.NaN;            

            // Same lock as GetOutput, ClearOutputVariables and RemoveOutputVariables, so the
            // timestamp and all values change together.
            lock (VariableStore.VariableLockObject)
            {
                m_dValuesTimeStamp = highestMatchingSampleTime;

                foreach (InputData inputData in data)
                {
                    if (inputData == null)
                        continue;
                    
                    FillValue(inputData, m_OutputVariables, lowestMatchingSampleTime, highestMatchingSampleTime, averageValues);
                }
            }
        }

        internal void GetOutput(out double timeStamp, out List<double> values, out List<string> names)
        {
            timeStamp = double.NaN;
            values = new List<double>();
            names = new List<string>();
            lock (VariableStore.VariableLockObject)
            {
                timeStamp = m_dValuesTimeStamp;

                foreach (var outputVariable in m_OutputVariables)
                {
                    // The loop stops at the first output that is not numerical, so the lists then
                    // hold only the entries before it, in dictionary order.
                    if (outputVariable.Value is NumericalOutputVariable variable)
                    {
                        values.Add(variable.Value);
                        names.Add(outputVariable.Key);
                    }
                    else
                        return;
                }
            }
        }

        /// <summary>
        /// Searches one input's asynchronous samples inside the section for the latest and earliest
        /// times at which InputsContainsValueWithTime holds for all inputs. Only the first non-null
        /// input with asynchronous samples is scanned, and its outcome is returned. True needs a
        /// matching lowest time; with no such input the result is false and both outputs stay NaN.
        /// </summary>
        internal bool GetHighestAndLowestMatchingSampleTime(Section section, IEnumerable<InputData> data, out double dHighest, out double dLowest)
        {
            dHighest = double.NaN;
            dLowest = double.NaN;

            if (section == null)
                return false;

            foreach (InputData inputData in data)
            {
                if (inputData == null)
                    continue;

                SampleData sample = inputData.SampleData;
                if (sample == null || !sample.AsyncDataAvailable)
                    continue;

                AsyncDataSegment asyncData = sample.AsyncData;
                if (asyncData == null || asyncData.Count <= 0)
                    continue;

                // Walks back from the newest sample and skips those after the section end;
                // reaching one before the start ends with false. For times 1..5 and section [2,
                // 4.5], it tests 4, then 3, then 2.
                for (int i = asyncData.Count - 1; i >= 0; i--)
                {
                    double time = asyncData.Times.ElementAt(i);
                    if (time > section.End)
                        continue;

                    if (time < section.Start)
                        return false;

                    if (InputsContainsValueWithTime(data, time))
                    {
                        dHighest = time;
                        break;
                    }
                }

                for (int i = 0; i < asyncData.Count; i++)
                {
                    double time = asyncData.Times.ElementAt(i);
                    if (time < section.Start)
                        continue;

                    if (time > section.End)
                        return false;

                    if (InputsContainsValueWithTime(data, time))
                    {
                        dLowest = time;
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// True when every input can give a value at the time. Asynchronous inputs need the time
        /// inside their sample span; continuous inputs must not end before it. Null or empty inputs
        /// are ignored, so with no usable input the answer is true.
        /// </summary>
        bool InputsContainsValueWithTime(IEnumerable<InputData> data, double time)
        {
            foreach (InputData inputData in data)
            {
                if (inputData == null)
                    continue;

                SampleData sample = inputData.SampleData;
                if (sample == null)
                    continue;

                if (sample.AsyncDataAvailable)
                {
                    AsyncDataSegment asyncData = sample.AsyncData;
                    if (asyncData == null || asyncData.Count <= 0)
                        continue;

                    var times = new List<double>(asyncData.Times);
                    // Not only exact times count: with times [1, 2, 3], a query of 2.5 gets index
                    // 1 and counts as present.
                    if (FindIndex(time, times) >= 0)
                        continue;

                    return false;
                }

                if (sample.DataAvailable)
                {
                    DataSegment segData = sample.Data;
                    // A continuous input whose data ends before the time rules that time out; one
                    // without data does not.
                    if (segData != null && segData.Count > 0 && segData.Section.End < time)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the latest and earliest in-section times over all asynchronous inputs without
        /// needing a common time. It returns false when a backward scan runs past section.Start or
        /// a forward scan runs past section.End before breaking. Otherwise it returns true, even
        /// with both outputs NaN when no input has asynchronous samples.
        /// </summary>
        internal bool GetHighestAndLowestSampleTime(Section section, IEnumerable<InputData> data, out double dHighest, out double dLowest)
        {
            dHighest = double.NaN;
            dLowest = double.NaN;

            if (section == null)
                return false;

            foreach (InputData inputData in data)
            {
                if (inputData == null)
                    continue;

                SampleData sample = inputData.SampleData;
                if (sample == null || !sample.AsyncDataAvailable)
                    continue;

                AsyncDataSegment asyncData = sample.AsyncData;
                if (asyncData == null || asyncData.Count <= 0)
                    continue;

                for (int i = asyncData.Count - 1; i >= 0; i--)
                {
                    double time = asyncData.Times.ElementAt(i);
                    if (time > section.End)
                        continue;

                    if (time < section.Start)
                        return false;

                    // An input's newest in-section time replaces dHighest only if larger;
                    // otherwise the scan goes on to earlier samples.
                    if (double.IsNaN(dHighest) || time > dHighest)
                    {
                        dHighest = time;
                        break;
                    }
                }

                for (int i = 0; i < asyncData.Count; i++)
                {
                    double time = asyncData.Times.ElementAt(i);
                    if (time < section.Start)
                        continue;

                    if (time > section.End)
                        return false;

                    if (double.IsNaN(dLowest) || time < dLowest)
                    {
                        dLowest = time;
                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes one output from its input's asynchronous samples. In averaging mode it takes the
        /// mean of the samples from startTime through endTime; otherwise it takes the sample at
        /// endTime. A missing output or sample data leaves the value unchanged. Exceptions are
        /// swallowed, so Process's loop goes on with the next input.
        /// </summary>
        void FillValue(InputData inputData, Dictionary<string, OutputVariableBase> outputs, double startTime, double endTime, bool averageValues)
        {
            try
            {
                if (inputData == null)
                    return;

                if (outputs == null)
                    return;

                if (!outputs.ContainsKey(inputData.Name))
                    return;

                var outputData = outputs[inputData.Name] as NumericalOutputVariable;
                if (outputData == null)
                    return;

                SampleData sampleData = inputData.SampleData;
                if (sampleData == null)
                    return;

                // The unit is copied before the value checks, so it updates even when the value
                // ends up NaN.
                outputData.YUnit = sampleData.YUnit;
                if (sampleData.AsyncDataAvailable)
                {
                    AsyncDataSegment asyncData = sampleData.AsyncData;
                    if (asyncData != null && asyncData.Count > 0)
                    {
                        if (averageValues)
                        {
                            var times = new List<double>(asyncData.Times);
                            // Both ends snap down to the last sample at or before them. Times [1,
                            // 2, 3, 4] with window [2, 3.5] give iStart 1 and iEnd 2, the mean of
                            // the second and third samples.
                            var iStart = FindIndex(startTime, times);
                            var iEnd = FindIndex(endTime, times);

                            if (iStart < 0 || iEnd < 0)
                                outputData.Value = double.NaN;
                            else
                            {
                                var samples = new List<double>(asyncData.Samples);

                                outputData.Value = samples.Skip(iStart).Take(iEnd - iStart + 1).Average();
                            }
                        }
                        else
                        {
                            var times = new List<double>(asyncData.Times);
                            // Latest mode takes the last sample at or before endTime, for example
                            // index 2 for times [1, 2, 3, 4] and end 3.5.
                            var iEnd = FindIndex(endTime, times);

                            if (iEnd < 0)
                                outputData.Value = double.NaN;
                            else
                                outputData.Value = asyncData.Samples.ElementAt(iEnd);
                        }

                        return;
                    }
                }

                // Reached when the input has no asynchronous samples, so inputs with only
                // continuous data always read NaN.
                outputData.Value = double.NaN;
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Linear search over ascending times. It returns the index of an equal time, else the
        /// index just before the first larger time, else -1. With times [1, 2, 3]: 2 gives 1, 2.5
        /// gives 1, while 0.5, 4 and NaN all give -1.
        /// </summary>
        int FindIndex(double time, List<double> times)
        {
            if (times == null)
                return -1;

            for (int i = 0; i < times.Count; i++)
            {
                double t = times[i];

                if (t == time)
                    return i;
                else if (t > time)
                    return i - 1;
            }

            return -1;
        }

        internal void RemoveOutputVariables()
        {
            lock (VariableStore.VariableLockObject)
            {
                // The timestamp is reset even when there is no store to remove from.
                m_dValuesTimeStamp = double.NaN;

                if (m_VariableStore == null)
                    return;

                foreach (var v in m_OutputVariables)
                    m_VariableStore.Remove(v.Value);
            }
        }

        internal void ClearOutputVariables()
        {
            lock (VariableStore.VariableLockObject)
            {
                // Empties every value but keeps the outputs registered, so Process can refill them
                // without another Configure.
                m_dValuesTimeStamp = double.NaN;

                foreach (var v in m_OutputVariables)
                    v.Value.Clear();
            }
        }
    }
}
