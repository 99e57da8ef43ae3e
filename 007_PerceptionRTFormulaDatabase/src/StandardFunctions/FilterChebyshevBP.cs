/*
 * Describes the FilterChebyshevBP formula function and creates its channel. The info class lists
 * one sync sample input and three scalar settings (filter order, lower and upper cutoff), all of
 * them required, and reports a sync sample result. Validation is delegated to
 * InputParameterHelper.CheckFixedArguments. Only when that reports no error is an
 * RTFilterChebyshevBP built, and it adds nothing to RTFunctionBase but the band-pass operation
 * code.
 */
namespace Perception.RTFormulaDatabase.StandardFunctions
{
    using System;
    using Perception.FormulaDatabase.Support;
    using Perception.ILO.Engine;
    using Perception.RTFormulaDatabase.ParseStackItems;
    using Perception.RTFormulaDatabase.Properties;

    using RTFunctionInputParameterType = Perception.RTFormulaDatabase.Functions.RTFunctionInputParameterType;
    using RTFunctionOutputParameterType = Perception.RTFormulaDatabase.Functions.RTFunctionOutputParameterType;
    using IRTFunctionInfo = Perception.RTFormulaDatabase.Functions.IRTFunctionInfo;

    public sealed class RTFilterChebyshevBPInfo : IRTFunctionInfo
    {

        #region IRTFunctionInfo Members

        public string Name
        {
            get { return "FilterChebyshevBP"; }
        }

        public string Description
        {
            get 
            { 
                // The format string gets no arguments, so the text is returned as written.
                return String.Format("Filters the input signal according to Chebyshev bandpass with specified order and band");
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Position i matches ParameterNames[i] and ParameterDescriptions[i]; keep these
                // lists in the same order.
                return new RTFunctionInputParameterType[]
                    {
                        RTFunctionInputParameterType.SyncSamples,
                        RTFunctionInputParameterType.Scalar,
                        RTFunctionInputParameterType.Scalar,
                        RTFunctionInputParameterType.Scalar                             
                    };
            }
        }
        public RTFunctionOutputParameterType ResultValueType
        {
            get { return RTFunctionOutputParameterType.SyncSamples; }
        }

        public String[] ParameterDescriptions
        {
            get
            {
                return new string[]
                    {
                        "Waveform",
                        "Filter Order (1..10)",
                        "Chebyshev lower cutoff frequency (-3dB point)",
                        "Chebyshev upper cutoff frequency (-3dB point)"
                    };
            }
        }

        /// <summary>
        /// Equals the four ParameterNames entries, so every parameter is required.
        /// </summary>
        public Int32 MinimumParameterCount
        {
            get { return 4; }
        }

        public RTFDBChannelBase CreateRTFunction(
            IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            int lineNr,
            string name,
            RTParseStackItem[] operands,
            out ErrorInfo errorInfo)
        {

            // errorInfo is set from the helper on every path, so a non-null result means no
            // channel is created and null is returned.
            errorInfo = InputParameterHelper.CheckFixedArguments(this, Name, operands);
            if (errorInfo != null)
                return null;
            return new RTFilterChebyshevBP(mf, channel, operands, this);

        }
        #endregion

        #region IIdsFunction Members

        public String Category
        {
            get { return Resources.IDSCategoryFilters; }
        }

        public String Example
        {
            // Arguments are separated by semicolons: input channel, order 6, lower cutoff 49 and
            // upper cutoff 51, giving a passband between 49 and 51.
            get { return "@FilterChebyshevBP(Recorder_A.Ch_A1; 6; 49; 51)"; }
        }

        public String[] ParameterNames
        {
            get
            {
                return new string[]
                       {
                           "Waveform",
                           "Filter Order",
                           "Lower",
                           "Upper"
                       };
            }
        }

        #endregion
    }

    public class RTFilterChebyshevBP : RTFunctionBase
    {
        internal RTFilterChebyshevBP(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) { }

        #region RTFunctionBase implementation

        /// <summary>
        /// The only override; it selects the band-pass operation for this channel.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.ctrlRTFormulaDBFilterChebyshevBP; }
        }

        #endregion
    }
}
