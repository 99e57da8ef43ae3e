using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using System;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
    /// <summary>
    /// Real time cycle rotation per minute function info.
    /// </summary>
    public sealed class RTCycleRPMInfo : RTCycleParamBaseInfo
    {
        internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands)
        {
            return new RTCycleRPM(mf, channel, operands, this);
        }

        /// <summary>
        /// Gets the parameter types of the real time function.
        /// </summary>
        /// <value>The parameter types of the real time function.</value>
        public override RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                return new RTFunctionInputParameterType[] { RTFunctionInputParameterType.TcAngle, RTFunctionInputParameterType.Cycles };
            }
        }

        /// <summary>
        /// Gets the name of the real time function.
        /// </summary>
        /// <value>The name of the real time function.</value>
        public override string Name
        {
            get
            {
                return "CycleRPM";
            }
        }

        /// <summary>
        /// Gets the description of the function.
        /// </summary>
        /// <value>The description of the function.</value>
        public override string Description
        {
            get
            {
                return String.Format(Resources.IDSDescriptionCycleRPM, this.ParameterNames[0]?.ToLower(), this.ParameterNames[1]?.ToLower());
            }
        }

        /// <summary>
        /// Gets the example.
        /// </summary>
        /// <value>The example.</value>
        public override string Example
        {
            get
            {
                return String.Format(Resources.IDSExampleCycleRPM, this.Name, this.ParameterNames[1]?.ToLower());
            }
        }
    }

    /// <summary>
    /// Real time function: Cycle rotation per minute function
    /// </summary>
    public class RTCycleRPM : RTFunctionBase
    {
        internal RTCycleRPM(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo)
        {
            return;
        }

        #region Overridden Properties

        /// <summary>
        /// Gets the formula operation.
        /// </summary>
        /// <value>The formula operation.</value>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.rtCycleRPM; }
        }

        #endregion
    }
}
