/*
 * Registers the CycleCrestFactor formula function: the info class supplies its name, help text and
 * a factory, and the factory returns a channel whose only own behaviour is reporting the
 * crest-factor operation code. Parameter names, types and validation are not defined here but come
 * from RTCycleParamBaseInfo.
 */
namespace Perception.RTFormulaDatabase.StandardFunctions
{
    using System;
    using Perception.ILO.Engine;
    using Perception.RTFormulaDatabase.ParseStackItems;
    using Perception.RTFormulaDatabase.Properties;

    using RTFunctionInputParameterType = Perception.RTFormulaDatabase.Functions.RTFunctionInputParameterType;
    using RTFunctionOutputParameterType = Perception.RTFormulaDatabase.Functions.RTFunctionOutputParameterType;
    using IRTFunctionInfo = Perception.RTFormulaDatabase.Functions.IRTFunctionInfo;

    public sealed class RTCycleCrestFactorInfo : RTCycleParamBaseInfo
    {
        /// <summary>
        /// Receives already-parsed operands and passes them, together with this info object,
        /// straight into the new channel without further checks.
        /// </summary>
        internal override RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands)
        {
            return new RTCycleCrestFactor(mf, channel, operands, this);
        }

      
        public override String Name
        {
            get { return "CycleCrestFactor"; }
        }

        public override String Description
        {
            // The ?. keeps a null parameter name from throwing; string.Format then writes that
            // argument as empty text.
            get { return string.Format(Resources.IDSDescriptionCycleCrestFactor, ParameterNames[0]?.ToLower(), ParameterNames[1]?.ToLower()); }
        }

     

        public override String Example
        {
            get {
                return string.Format(Resources.IDSExampleCycleCrestFactor, Name, ParameterNames[1]?.ToLower());
            }
        }
    }

    public class RTCycleCrestFactor : RTFunctionBase
    {
        internal RTCycleCrestFactor(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) { }

        #region RTFunctionBase implementation

        /// <summary>
        /// The one value this channel adds to RTFunctionBase.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.ctrlRTFormulaDBCycleCrestFactor; }
        }

        #endregion
    }
}
