/*
 * Describes the FilterBesselBP formula function and builds its channel object. The info class
 * gives the parser and editor the name, four inputs, a sample-synchronous result and help texts.
 * The inputs are a sample-synchronous waveform followed by three scalars: order, lower cutoff and
 * upper cutoff. CreateRTFunction checks the operands against these fixed arguments before building
 * anything. The channel class only supplies the Bessel band-pass operation code; all other
 * behavior comes from RTFunctionBase.
 */
using System;

using Perception.Interfaces;
namespace Perception.RTFormulaDatabase.StandardFunctions
{
    using Functions;
    using ILO.Engine;
    using FormulaDatabase.Support;
    using ParseStackItems;
    using Properties;

    public sealed class RTFilterBesselBPInfo : IRTFunctionInfo
    {
        public string Name => "FilterBesselBP";

        public string Description
        {
            get
            {
                return String.Format("Filters the input signal according to Bessel bandpass with specified order and band");
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Order is significant and must line up index by index with ParameterDescriptions
                // and ParameterNames; each read returns a new array.
                RTFunctionInputParameterType[] parameterTypes =
                    {
                        RTFunctionInputParameterType.SyncSamples,
                        RTFunctionInputParameterType.Scalar,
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
                        "Bessel lower cutoff frequency (-3dB point)",
                        "Bessel upper cutoff frequency (-3dB point)"
                    };
            }
        }

        /// <summary>
        /// Equals the number of parameter types, so every argument is required.
        /// </summary>
        public int MinimumParameterCount { get { return 4; } }

        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            int lineNr,
            string name,
            RTParseStackItem[] operands,
            out ErrorInfo errorInfo)
        {
            // A null result from CheckFixedArguments means the operands passed; otherwise the
            // error goes out through errorInfo and no channel is created.
            errorInfo = InputParameterHelper.CheckFixedArguments(this, Name, operands);
            if (errorInfo != null)
                return null;
            return new RTFilterBesselBP(mf, channel, operands, this);
        }

        public string Category => Resources.IDSCategoryFilters;
        public string Example
        {
            get
            {
                // Arguments are separated by semicolons: waveform Recorder_A.Ch_A1, order 6, band
                // from 49 to 51.
                return "@FilterBesselBP(Recorder_A.Ch_A1; 6; 49; 51)";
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
                        "Lower",
                        "Upper",
                    };
            }
        }
    }

    public class RTFilterBesselBP
        : RTFunctionBase
    {
        internal RTFilterBesselBP(IRTFormulaDBWrapper mf,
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
                return CtrlRTFormulaDBOperation.RT_BESSEL_FILTERBP;
            }
        }
    }
}
