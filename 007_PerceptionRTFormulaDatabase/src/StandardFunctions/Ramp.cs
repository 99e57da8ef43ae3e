/*
 * Describes the Ramp formula function and creates its channel. Ramp is a generator: it takes no
 * signal input, only a scalar frequency and an optional scalar phase shift, and produces sync
 * samples. CreateRTFunction checks the operand count against one required and two allowed
 * parameters, then type-checks each operand that must or does appear. It builds an RTRamp only
 * when nothing failed, and RTRamp adds only the ramp operation code to RTFunctionBase.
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

    public sealed class RTRampInfo : IRTFunctionInfo
    {
        #region IRTFunctionInfo Members

        public String Name
        {
            get { return "Ramp"; }
        }

        public String Description
        {
            get
            {
                // Uses the long frequency and phase-shift names, lowercased; unlike the ?. calls
                // on the function name, ToLower here would throw on a null resource.
                return string.Format(
                    Resources.IDSDescriptionRamp,
                    Resources.IDSParamNameFrequency_Long.ToLower(),
                    Resources.IDSParamNamePhaseShift_Long.ToLower());
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Index i matches ParameterNames[i]; the loop in CreateRTFunction reads both with
                // the same index, so the two arrays must have equal length.
                return new RTFunctionInputParameterType[] {RTFunctionInputParameterType.Scalar, RTFunctionInputParameterType.Scalar};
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
                               string.Format(Resources.IDSParamSignalFrequency, Name?.ToLower()),
                               Resources.IDSParamPhaseShift
                           };
            }
        }

        public Int32 MinimumParameterCount
        {
            // Only the frequency is required; the phase shift may be omitted or passed as null.
            get { return 1; }
        }

        public RTFDBChannelBase CreateRTFunction(
            IRTFormulaDBWrapper mf,
            RTFormulaChannel channel,
            int lineNr,
            string name,
            RTParseStackItem[] operands,
            out ErrorInfo errorInfo)
        {
            var chan = (RTFDBChannelBase)null;

            errorInfo = null;

            // A null list is caught first so the following branches can read operands.Length.
            if (operands == null)
            {
                var errorMessage = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, 1, 0);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.OperandCount, errorMessage);
            }
            else if (operands.Length < MinimumParameterCount)
            {
                var errorMessage = string.Format(
                    Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                    Name,
                    MinimumParameterCount,
                    operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.OperandCount, errorMessage);
            }
            else if (operands.Length > ParameterNames.Length)
            {
                var errorMessage = string.Format(
                    Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH,
                    Name,
                    ParameterNames.Length,
                    operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.OperandCount, errorMessage);
            }
            else
            {
                for (var i = 0; i < operands.Length; i++)
                {
                    // Index 0 is always checked, and index 1 only when it is present and non-null.
                    // Examples: {5} checks the frequency, {5, 90} checks both as Scalar, and {5,
                    // null} checks only the frequency.
                    if (i + 1 <= MinimumParameterCount || operands[i] != null)
                    {
                        errorInfo = InputParameterHelper.CheckParameter(operands[i], ParameterTypes[i], ParameterNames[i], Name);
                        if (errorInfo != null)
                        {
                            break;
                        }
                    }
                }
            }

            // chan is created only when no error was recorded, so a null return always comes with
            // a non-null errorInfo.
            if (errorInfo == null)
            {
                chan = new RTRamp(mf, channel, operands, this);
            }

            return chan;
        }

        #endregion

        #region IIdsFunction Members

        public String Category
        {
            get { return Resources.IDSCategoryGeneration; }
        }

        public String Example
        {
            get
            {
                // Uses the same lowercased long names as Description, after the function name.
                return string.Format(Resources.IDSExampleRamp, Name, Resources.IDSParamNameFrequency_Long.ToLower(), Resources.IDSParamNamePhaseShift_Long.ToLower());
            }
        }

        public String[] ParameterNames
        {
            get
            {
                return new string[]
                           {
                               Resources.IDSParamNameFrequency,
                               Resources.IDSParamNamePhaseShift
                           };
            }
        }

        #endregion
    }

    public class RTRamp : RTFunctionBase
    {
        internal RTRamp(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) { }

        #region RTFunctionBase implementation

        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.ctrlRTFormulaDBRamp; }
        }

        #endregion
    }
}
