using System;
using System.Diagnostics.Contracts;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.RTFormulaDatabase.StandardFunctions;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    public sealed class RTCycleMeanInfo : RTCycleParamBaseInfo {
        internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands) {
            return new RTCycleMean(mf, channel, operands, this);

        }
        public override String Name {
            get { return "CycleMean"; }
        }
        public override string Description {
            get {
                return String.Format(Resources.IDSDescriptionCycleMean, 
                                     ParameterNames[0]?.ToLower(),
                                     ParameterNames[1]?.ToLower());
            }
        }
        public override string Example {
            get {
                return String.Format(Resources.IDSExampleCycleMean, 
                                     Name, ParameterNames[1]?.ToLower());
            }
        }
    }

    /// <summary>
    /// Represents the cycle mean function
    /// </summary>
    public class RTCycleMean : RTFunctionBase {
        #region Construction
        /// <summary>
        /// Contructs a new instance of the RTCycleMean class.
        /// </summary>
        /// <param name="mf">The current RTFormuladb instance.</param>
        /// <param name="channel">          The control responsible for this  function.</param>
        /// <param name="operands">         The operands expected.</param>
        /// <param name="functionInfo">     the RTFunctionInfo describing this function</param>
        internal RTCycleMean(IRTFormulaDBWrapper mf, RTFormulaChannel channel,RTParseStackItem[] operands,  IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The RTFormuladb function to execute.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation {
            get { return CtrlRTFormulaDBOperation.RTFDB_BLKOP_CYCLEMEAN_SD_Calc; }
        }
        #endregion
    }
}
