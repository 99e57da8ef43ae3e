/*
 * Describes the FilterBesselHP formula function and builds its channel object. The info class
 * gives the parser and editor the name, three inputs, a sample-synchronous result and help texts.
 * The inputs are a sample-synchronous waveform followed by the filter order and cutoff frequency
 * as scalars. CreateRTFunction does no argument check: errorInfo is always null, and the channel
 * is built from whatever operands it receives. The channel class only supplies the Bessel
 * high-pass operation code; everything else comes from RTFunctionBase.
 */
using System;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
    using Functions;
    using ILO.Engine;
    using FormulaDatabase.Support;
    using ParseStackItems;
    using Properties;

    public sealed class RTFilterBesselHPInfo : IRTFunctionInfo
    {
        public string Name => "FilterBesselHP";

        public string Description
        {
            get
            {
                return String.Format("Filters the input signal according to Bessel high pass with specified order and cutoff frequency");
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Must line up index by index with ParameterDescriptions and ParameterNames; each
                // read returns a new array.
                RTFunctionInputParameterType[] parameterTypes =
                    {
                        RTFunctionInputParameterType.SyncSamples,
                        RTFunctionInputParameterType.Scalar,
                        RTFunctionInputParameterType.Scalar
                    };
                return parameterTypes;
            }
        }

        public RTFunctionOutputParameterType ResultValueType
        {
            get
            {
                return RTFunctionOutputParameterType.SyncSamples;
            }
        }

        public string[] ParameterDescriptions
        {
            get
            {
                return new string[]
                    {
                        "Waveform",
                        "Filter Order (1..10)",
                        "Bessel cutoff frequency (-3dB point)"
                    };
            }
        }

        /// <summary>
        /// Equals the number of parameter types, so all three arguments are required.
        /// </summary>
        public int MinimumParameterCount { get { return 3; } }

        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            int lineNr,
            string name,
            RTParseStackItem[] operands,
            out ErrorInfo errorInfo)
        {
            errorInfo = null;
            return new RTFilterBesselHP(mf, channel, operands, this);
        }

        public string Category => Resources.IDSCategoryFilters;
        public string Example
        {
            get
            {
                // Semicolon-separated arguments: waveform Recorder_A.Ch_A1, order 6, cutoff 5000.
                return "@FilterBesselHP(Recorder_A.Ch_A1; 6; 5000)";
            }
        }

        public string[] ParameterNames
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

    }

    public class RTFilterBesselHP
        : RTFunctionBase
    {
        internal RTFilterBesselHP(IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            RTParseStackItem[] operands,
            IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo)
        {
        }

        /// <summary>
        /// The only member this channel class overrides; it selects the mainframe operation that
        /// does the filtering.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get
            {
                return CtrlRTFormulaDBOperation.RT_BESSEL_FILTERHP;
            }
        }
    }
}
