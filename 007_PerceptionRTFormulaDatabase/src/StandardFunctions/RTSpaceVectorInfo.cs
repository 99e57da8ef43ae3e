/*
 * Describes the SpaceVectorTransformation formula function, placed in the eDrive category, and
 * builds its runtime object. The function takes three phase inputs as synchronous samples, then a
 * component and a transformation as scalars. The transformation is optional, because four operands
 * are the minimum and five are the maximum. CreateRTFunction validates the count and each supplied
 * operand. It returns an RTSpaceVector carrying this info object, or returns null with errorInfo
 * set.
 */
using Perception.FormulaDatabase.Functions;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
    /// <summary>
    /// Applies the license attribute with all four options combined by bitwise OR.
    /// </summary>
    [FunctionLicense(FunctionLicenseAttribute.FunctionLicenseOption.Normal |
                     FunctionLicenseAttribute.FunctionLicenseOption.Basic |
                     FunctionLicenseAttribute.FunctionLicenseOption.Professional |
                     FunctionLicenseAttribute.FunctionLicenseOption.Expert)]
    public sealed class RTSpaceVectorInfo : IRTFunctionInfo
    {
        #region IRTFunctionInfo Member

        public string Name
        {
            get { return "SpaceVectorTransformation"; }
        }

        public string Description
        {
            get
            {
                return Resources.IDSDescriptionSpaceVectorTransformation;
            }
        }

        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                // Positions 0 to 2 accept only synchronous samples and positions 3 to 4 only
                // scalars. Unlike the math functions here, no position accepts asynchronous
                // samples.
                return new[] {RTFunctionInputParameterType.SyncSamples,RTFunctionInputParameterType.SyncSamples,RTFunctionInputParameterType.SyncSamples,
                                                            RTFunctionInputParameterType.Scalar,RTFunctionInputParameterType.Scalar};
            }
        }

        public RTFunctionOutputParameterType ResultValueType
        {
            get
            {
                // The result is only ever synchronous samples.
                return RTFunctionOutputParameterType.SyncSamples;
            }
        }

        public string[] ParameterDescriptions
        {
            get
            {
                // Five descriptions in the same order as ParameterNames and ParameterTypes.
                return new[] {
                    Resources.IDSParamPhase1Input,Resources.IDSParamPhase2Input,Resources.IDSParamPhase3Input,Resources.IDSParamNameComponent_SpaceVector,Resources.IDSParamNameTransformation_SpaceVector
               };
            }
        }

        public int MinimumParameterCount
        {
            get
            {
                // One less than the five parameter names, so the fifth, the transformation, may be
                // left out.
                return 4;
            }
        }

        public RTFDBChannelBase CreateRTFunction(
           IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
        {
            // Stays null, and is returned as null, if any check fails.
            var _function = null as RTSpaceVector;

            errorInfo = null;
            if (operands == null)
            {
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                             Name, MinimumParameterCount, 0);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else if (operands.Length < MinimumParameterCount)
            {
                // For example, three operands give a message built from SpaceVectorTransformation,
                // 4 and 3.
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                             Name, MinimumParameterCount, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else if (operands.Length > (ParameterNames.Length))
            {
                // For example, six operands give a message built from SpaceVectorTransformation, 5
                // and 6.
                var strError = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH,
                                             Name, ParameterNames.Length, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Functionelement_invalid, ErrorType.FuncElem_Function, strError);
            }
            else
            {
                for (var il = 0; il < operands.Length; il++)
                {
                    // Positions below 4 are always checked, even when null. Position 4 is checked
                    // only when non-null. With five operands and operands[4] null, il 4 fails 5 <=
                    // 4 and the null is skipped.
                    if ((il + 1 <= MinimumParameterCount) || (operands[il] != null))
                    {
                        errorInfo = InputParameterHelper.CheckParameter(operands[il],
                            ParameterTypes[il], ParameterNames[il], Name);
                        if (errorInfo != null)
                        {
                            // The first rejected operand ends validation.
                            break;
                        }
                    }
                }
            }
            if (errorInfo == null)
            {
                // Created only when no error was recorded, with this info object attached.
                _function = new RTSpaceVector(mf,
                                     channel,
                    operands, this) { };
            }
            return _function;
        }

        public string Category
        {
            get
            {
                return Resources.IDSCategoryeDrive;
            }
        }

        public string Example
        {
            get
            {
                // Fills the example template with the function name and the lowercased fifth
                // parameter name, the transformation.
                return string.Format(Resources.IDSExampleSpaceVector, Name,ParameterNames[4]?.ToLower());
            }
        }
        #endregion
        
        public string[] ParameterNames
        {
            get
            {
                return new[] {
                    Resources.IDSParamNameInput1,Resources.IDSParamNameInput2,Resources.IDSParamNameInput3,Resources.IDSParamNameComponent,Resources.IDSParamNameTransformation
               };
            }
        }
    }
}
