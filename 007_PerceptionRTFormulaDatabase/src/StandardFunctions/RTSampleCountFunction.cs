/*
 * Declares the one-operand SampleCount function and creates its channel. Unlike the arithmetic
 * functions, it accepts and produces only synchronous samples. CreateRTFunction validates the
 * operand count and then the operand's kind against that single allowed type. It builds
 * RTSampleCountFunction, which supplies RTFDB_OP_SAMPLE_COUNT to RTFunctionBase, only if no error
 * was recorded.
 */
namespace Perception.RTFormulaDatabase.StandardFunctions
{
    using FormulaDatabase.Support;
    using Functions;
    using ParseStackItems;
    using Properties;
    using System;
    using ILO.Engine;

    public sealed class RTSampleCountFunctionInfo : IRTFunctionInfo
    {
        #region IFunctionInfo Members

        public string Name
        {
            get { return "SampleCount"; }
        }

        public string Description
        {
            get { return string.Format(Resources.IDSDescriptionSampleCount, ParameterNames[0]?.ToLower()); }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Only SyncSamples is passed to CheckParameter as the allowed kind, so scalar and
                // asynchronous inputs do not get the wider flag set used by Cos or Minus.
                return new RTFunctionInputParameterType[] { RTFunctionInputParameterType.SyncSamples };
            }
        }
        public RTFunctionOutputParameterType ResultValueType
        {
            get
            {
                // The result is declared as synchronous samples only, with no scalar or
                // asynchronous form.
                return RTFunctionOutputParameterType.SyncSamples;
            }
        }
        public string[] ParameterNames
        {
            get { return new string[] { Resources.IDSParamNameInput1 }; }
        }

        public string[] ParameterDescriptions
        {
            get { return new string[] { Resources.IDSParamInput }; }
        }

        public int MinimumParameterCount
        {
            // Minimum and maximum are both 1, because ParameterNames has one entry.
            get { return 1; }
        }

        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
        {
            var channel2 = (RTFDBChannelBase)null;
            errorInfo = (ErrorInfo)null;
            // A null array counts as zero operands in the message, and checking it first protects
            // the Length reads.
            if (operands == null)
            {
                var msg = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, (object)this.Name, (object)this.MinimumParameterCount, (object)0);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.FunctionError, msg);
            }
            else if (operands.Length < this.MinimumParameterCount)
            {
                // For example, an empty array reports SampleCount, 1 and 0.
                var msg = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, (object)this.Name, (object)this.MinimumParameterCount, (object)operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.FunctionError, msg);
            }
            else if (operands.Length > this.ParameterNames.Length)
            {
                // Two operands report SampleCount, 1 and 2. The early exit keeps the loop from
                // indexing past the one-element arrays.
                var msg = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH, (object)this.Name, (object)this.ParameterNames.Length, (object)operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.FunctionError, msg);
            }
            else
            {
                for (var i = 0; i < operands.Length; i++)
                {
                    // Index 0 is required, since 1 <= 1, so a null operand is still handed to
                    // CheckParameter.
                    if (i + 1 <= this.MinimumParameterCount || operands[i] != null)
                    {
                        // The parameter's declared type, name and the function name are passed
                        // together, so the helper can word its error for this function.
                        errorInfo = InputParameterHelper.CheckParameter(operands[i], this.ParameterTypes[i], this.ParameterNames[i], this.Name);
                        if (errorInfo != null)
                            break;
                    }
                }
            }
            // Without an error the channel is created around the same operands array that was
            // validated.
            if (errorInfo == null)
                channel2 = (RTFDBChannelBase)new RTSampleCountFunction(mf, channel, operands, (IRTFunctionInfo)this);
            return channel2;
        }

        public string Category
        {
            get { return Resources.IDSCategoryMath; }
        }

        public string Example
        {
            get { return string.Format(Resources.IDSExampleSampleCount, this.Name); }
        }

        #endregion
    }

    public class RTSampleCountFunction : RTFunctionBase
    {
        internal RTSampleCountFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, RTParseStackItem[] operands, IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) { }

        /// <summary>
        /// This operation code is the only override, and everything else is inherited from
        /// RTFunctionBase.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation
        {
            get { return CtrlRTFormulaDBOperation.RTFDB_OP_SAMPLE_COUNT; }
        }
    }
}
