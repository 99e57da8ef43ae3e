using System;
using Perception.ILO.Engine;
using Perception.FormulaDatabase.Support;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions
{
    public sealed class RTAddFunctionInfo : IRTFunctionInfo
    {
        /// <summary>
        /// The name of the function. This name is used in the formulas and needs to be unique.
        /// </summary>
        public string Name
        {
            get { return "Add"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                return string.Format(Resources.IDSDescriptionAdd, ParameterNames[0]?.ToLower(), ParameterNames[1]?.ToLower());
            }
        }


        /// <summary>
        /// A list of types describing the function parameters. This list determines the number of
        /// parameters of the function, when the formula is inserted it checks that the given number
        /// of parameters match this list.
        /// </summary>
        public RTFunctionInputParameterType[] ParameterTypes
        {
            get
            {
                return new[]
                {
                    RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples | RTFunctionInputParameterType.AsyncSamples,
                    RTFunctionInputParameterType.Scalar | RTFunctionInputParameterType.SyncSamples | RTFunctionInputParameterType.AsyncSamples
                };
            }
        }


        /// <summary>
        /// Gets the type of the result value.
        /// </summary>
        /// <value>
        /// The type of the result value.
        /// </value>
        public RTFunctionOutputParameterType ResultValueType
        {
            get { return RTFunctionOutputParameterType.SyncSamples | RTFunctionOutputParameterType.AsyncSamples | RTFunctionOutputParameterType.Scalar; }
        }


        /// <summary>
        /// Gets the descriptive names for the parameters.
        /// </summary>
        /// <value>
        /// The parameter names.
        /// </value>
        public string[] ParameterNames
        {
            get
            {
                return new string[]
                {
                    Resources.IDSParamNameAddend1,
                    Resources.IDSParamNameAddend2
                };
            }
        }

        /// <summary>
        /// Gets the descriptions for the parameters.
        /// </summary>
        /// <value>
        /// The parameter descriptions.
        /// </value>
        public string[] ParameterDescriptions
        {
            get
            {
                return new string[]
                {
                    Resources.IDSParamAddend1,
                    Resources.IDSParamAddend2
                };
            }
        }

        /// <summary>
        /// Gets the minimum parameter count.
        /// </summary>
        /// <value>
        /// The minimum parameter count.
        /// </value>
        public int MinimumParameterCount
        {
            get { return 2; }
        }


        /// <summary>
        /// This method is called by the parser, when the function is encountered. 
        /// You need to return a RTFDBChannelBase for the function or set errorInfo according to the errors detected. 
        /// Return with null and set an errorInfo to indicate an error.
        /// </summary>
        /// <param name="mf">The formula database wrapper.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="lineNr">The line number.</param>
        /// <param name="name">The name.</param>
        /// <param name="operands">The operands.</param>
        /// <param name="errorInfo">If there were an error here it is returned.</param>
        /// <returns>The function instance, or null if an error was detected. </returns>
       
        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel,
            int lineNr, string name, RTParseStackItem[] operands, out ErrorInfo errorInfo)
        {
            RTFDBChannelBase channelBase = null;
            errorInfo = null;

            if (operands == null)
            {
                string errorMessage = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, 2,0);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Parser, errorMessage);
            }
            else if (operands.Length < MinimumParameterCount)
            {
                string errorMessage = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, MinimumParameterCount, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Parser, errorMessage);
            }
            else if (operands.Length > ParameterNames.Length)
            {
                string errorMessage = string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH, Name,
                    ParameterNames.Length, operands.Length);

                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.Parser, errorMessage);
            }
            else
            {
                for (int parameterNr = 0; parameterNr < operands.Length; parameterNr++)
                {
                    if (parameterNr + 1 > MinimumParameterCount && operands[parameterNr] == null)
                        continue;
                    //check the parameter validity
                    errorInfo = InputParameterHelper.CheckParameter(operands[parameterNr], ParameterTypes[parameterNr], ParameterNames[parameterNr], Name);
                    if (errorInfo != null)
                        break;
                }
            }

            if (errorInfo == null)
            {
                //and return the function instance
                channelBase = new RTAddFunction(mf, channel, operands, this);
            }

            return channelBase;
        }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public string Category
        {
            get { return Resources.IDSCategoryMath; }
        }

        public string Example
        {
            get
            {
                return string.Format(Resources.IDSExampleAdd, Name);
            }
        }
    }
}
