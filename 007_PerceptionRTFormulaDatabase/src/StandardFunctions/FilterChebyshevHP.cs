/*
 * Describes the FilterChebyshevHP formula function and creates its channel. Its three parameters
 * are a sync sample input, a scalar filter order and a scalar cutoff, and the result is sync
 * samples. The factory hands the operands straight to a new RTFilterChebyshevHP, whose only
 * addition to RTFunctionBase is the high-pass operation code.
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

    public sealed class RTFilterChebyshevHPInfo : IRTFunctionInfo
    {

        #region IRTFunctionInfo Members

        public String Name
        {
            get { return "FilterChebyshevHP"; }
        }

        public String Description
        {
            get
            {
                // No format arguments are passed, so the text comes back unchanged.
                return String.Format("Filters the input signal according to Chebyshev high pass with specified order and cutoff frequency");
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Kept in the same order as ParameterNames and ParameterDescriptions, so index i
                // describes the same argument in all three.
                return new RTFunctionInputParameterType[]
                    {
                        RTFunctionInputParameterType.SyncSamples,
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
                        "Chebyshev cutoff frequency (-3dB point)",
                    };
            }
        }

        public Int32 MinimumParameterCount
        {
            // Equals the number of ParameterNames entries, so all three parameters count as
            // required.
            get { return 3; }
        }

        public RTFDBChannelBase CreateRTFunction(
            IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            int lineNr,
            string name,
            RTParseStackItem[] operands,
            out ErrorInfo errorInfo)
        {

            // This factory performs no count or type check of its own: errorInfo is always null
            // and a channel is always returned, built from whatever operands array was given.
            errorInfo = null;
            return new RTFilterChebyshevHP(mf, channel, operands, this);

        }
        #endregion

        #region IIdsFunction Members

        public String Category
        {
            get { return Resources.IDSCategoryFilters; }
        }

        public String Example
        {
            // Shows semicolon-separated arguments: the input channel, order 6 and cutoff 5000.
            get { return "@FilterChebyshevHP(Recorder_A.Ch_A1; 6; 5000)"; }
        }

        public String[] ParameterNames
        {
            get
            {
                return new string[]
                       {
                           "Waveform",
                           "Filter Order",
                           "cutoff",                           
                       };
            }
        }

        #endregion
    }

    public class RTFilterChebyshevHP : RTFunctionBase
    {
        internal RTFilterChebyshevHP(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) { }

        #region RTFunctionBase implementation

        protected override CtrlRTFormulaDBOperation Operation
        {
            // Selects the high-pass operation for this channel.
            get { return CtrlRTFormulaDBOperation.ctrlRTFormulaDBFilterChebyshevHP; }
        }

        #endregion
    }
}
