using System;
using System.Diagnostics.Contracts;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.RTFormulaDatabase.StandardFunctions;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    public sealed class RTCycleMinInfo : RTCycleParamBaseInfo {
        internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands) {
            return new RTCycleMin(mf, channel, operands, this);

        }
        public override String Name {
            get { return "CycleMin"; }
        }
        public override string Description {
            get {
                return String.Format(Resources.IDSDescriptionCycleMin,
                                     ParameterNames[0]?.ToLower(),
                                     ParameterNames[1]?.ToLower());
            }
        }
        public override string Example {
            get {
                return String.Format(Resources.IDSExampleCycleMin,
                                     Name, ParameterNames[1]?.ToLower());
            }
        }
    }

    /// <summary>
    /// Represents the cycle minimum function
    /// </summary>
    public class RTCycleMin : RTFunctionBase {
        #region Construction
        /// <summary>
        /// Contructs a new instance of the RTCycleMin class.
        /// </summary>
        /// <param name="mf">The current RTFormuladb instance.</param>
        /// <param name="channel">          The control responsible for this  function.</param>
        /// <param name="operands">         The operands expected.</param>
        /// <param name="functionInfo">     the RTFunctionInfo describing this function</param>
        internal RTCycleMin(IRTFormulaDBWrapper mf, RTFormulaChannel channel,RTParseStackItem[] operands,  IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The RTFormuladb function to execute.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation {
            get { return CtrlRTFormulaDBOperation.RTFDB_BLKOP_CYCLEMIN_SD_Calc; }
        }
        #endregion
    }
}
