/*
 * Describes the Modulo formula function, whose second parameter is the modulus, and builds its
 * runtime object. Its texts come from constants and Resources. Each array property returns a new
 * array per call. CreateRTFunction validates the operand count and each operand against
 * ParameterTypes. It then returns an RTModuloFunction carrying this info object, or returns null
 * with errorInfo explaining the first problem found.
 */
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{

    public sealed class RTModuloFunctionInfo : IRTFunctionInfo
    {
        #region IRTFunctionInfo Member

        public string Name
        {
            get { return "Modulo"; }
        }

        public string Description
        {
            get
            {
                // Inserts the input and modulus parameter names, lowercased, into the description
                // template. Null names render as empty text.
                return string.Format(Resources.IDSDescriptionModulo,
                                     ParameterNames[0]?.ToLower(),
                                     ParameterNames[1]?.ToLower());
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Input and modulus each accept a scalar or synchronous or asynchronous samples.
                // Position i lines up with ParameterNames[i].
                return new[] {
                    RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples | RTFunctionInputParameterType.AsyncSamples,RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples | RTFunctionInputParameterType.AsyncSamples
               };
            }
        }

        public RTFunctionOutputParameterType ResultValueType
        {
            get
            {
                // The result may be a scalar or either sample kind.
                return RTFunctionOutputParameterType.SyncSamples | RTFunctionOutputParameterType.AsyncSamples | RTFunctionOutputParameterType.Scalar;
            }
        }
        public string[] ParameterDescriptions
        {
            get
            {
                return new[] {
                    Resources.IDSParamInput,Resources.IDSParamModulo
               };
            }
        }

        public int MinimumParameterCount
        {
            get
            {
                // This equals ParameterNames.Length, so exactly two operands are accepted.
                return 2;
            }
        }

        public RTFDBChannelBase CreateRTFunction(
           IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
        {
            // Stays null unless validation succeeds.
            var _function = null as RTModuloFunction;

            errorInfo = null;
            if (operands == null)
            {
                // A null operand array counts as zero supplied arguments.
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                             Name, MinimumParameterCount, 0);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else if (operands.Length < MinimumParameterCount)
            {
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                             Name, MinimumParameterCount, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else if (operands.Length > (ParameterNames.Length))
            {
                // Raised when operands exceed the two parameter names. For example, three operands
                // give a message built from Modulo, 2 and 3.
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH,
                                             Name, ParameterNames.Length, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else
            {
                for (var il = 0; il < operands.Length; il++)
                {
                    // Required positions are checked even when null, and optional ones only when
                    // present. Both Modulo positions are required, so both are always checked.
                    if ((il + 1 <= MinimumParameterCount) || (operands[il] != null))
                    {
                        errorInfo = InputParameterHelper.CheckParameter(operands[il],
                            ParameterTypes[il], ParameterNames[il], Name);
                        if (errorInfo != null)
                        {
                            // Only the first rejected operand is reported.
                            break;
                        }
                    }
                }
            }
            if (errorInfo == null)
            {
                // Created only when errorInfo is still null, passing this info object along.
                _function = new RTModuloFunction(mf,
                                                  channel,
 operands, this) {};
            }
            return _function;
        }

        public string Category
        {
            get
            {
                return Resources.IDSCategoryMath;
            }
        }


        public string Example
        {
            get
            {
                return string.Format(Resources.IDSExampleModulo, Name);
            }
        }
        #endregion

        public string[] ParameterNames
        {
            get
            {
                return new[] {
                    Resources.IDSParamNameInput1,Resources.IDSParamNameModulus
               };
            }
        }
    }
}
