using System;
using System.Diagnostics.Contracts;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.RTFormulaDatabase.StandardFunctions;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    public sealed class RTCycleMaxInfo : RTCycleParamBaseInfo {
        internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands) {
            return new RTCycleMax(mf, channel, operands, this);

        }
        public override String Name {
            get { return "CycleMax"; }
        }
        public override string Description {
            get {
                return String.Format(Resources.IDSDescriptionCycleMax,
                                     ParameterNames[0]?.ToLower(),
                                     ParameterNames[1]?.ToLower());
            }
        }
        public override string Example {
            get {
                return String.Format(Resources.IDSExampleCycleMax,
                                     Name, ParameterNames[1]?.ToLower());
            }
        }
    }

    /// <summary>
    /// Represents the cycle maximum function
    /// </summary>
    public class RTCycleMax : RTFunctionBase {
        #region Construction
        /// <summary>
        /// Contructs a new instance of the RTCycleMax class.
        /// </summary>
        /// <param name="mf">The current RTFormuladb instance.</param>
        /// <param name="channel">          The control responsible for this  function.</param>
        /// <param name="operands">         The operands expected.</param>
        /// <param name="functionInfo">     the RTFunctionInfo describing this function</param>
        internal RTCycleMax(IRTFormulaDBWrapper mf, RTFormulaChannel channel,RTParseStackItem[] operands,  IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The RTFormuladb function to execute.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation {
            get { return CtrlRTFormulaDBOperation.RTFDB_BLKOP_CYCLEMAX_SD_Calc; }
        }
        #endregion
    }
}
