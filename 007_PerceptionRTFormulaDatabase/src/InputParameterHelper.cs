/*
 * Checks the operands handed to a real-time formula function and returns null when they pass, or
 * an ErrorInfo with a localized message for the first problem found. CheckFixedArguments checks
 * the operand count against the function's minimum and its parameter-name list. It then passes
 * each operand, with the expected type and name at the same position, to CheckParameter.
 * ConvertToString turns an expected-type flag set into readable text for the type error message.
 * The methods share no state and form one validation path.
 */
using Perception.EngineCommon.Settings;
using Perception.FormulaDatabase.Support;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using System;

namespace Perception.RTFormulaDatabase
{
    public class InputParameterHelper
    {


        /// <summary>
        /// Returns null when the count is in range and every operand passes CheckParameter,
        /// otherwise the first error. ParameterNames gives the maximum count and, with
        /// ParameterTypes, is indexed by operand position, so both arrays must be at least as long
        /// as the operand list.
        /// </summary>
        internal static ErrorInfo CheckFixedArguments(IRTFunctionInfo itfInfo,
                                                      string name,
                                                      RTParseStackItem[] operands)
        {
            ErrorInfo error = null;
            var funcParamNames = itfInfo.ParameterNames;
            var neededparameterType = itfInfo.ParameterTypes;

            // Check number of arguments
            if (operands == null)
            {
                // A missing operand array is reported as a count mismatch with expected 1 and
                // given 0, whatever the function's real minimum is.
                string errorMessage =
                    string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                    itfInfo.Name,
                                    1,
                                    0);
                error = new ErrorInfo(ErrorStatus.ERROR, ErrorType.GENERIC, errorMessage);

                return error;
            }

            // Example: a function with MinimumParameterCount 2 and three parameter names accepts 2
            // or 3 operands. 1 operand gives the wrong-count message with 2 and 1; 4 operands give
            // the too-many message with 3 and 4.
            if (operands.Length < itfInfo.MinimumParameterCount)
            {
                string errorMessage =
                    string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT,
                                    itfInfo.Name,
                                    itfInfo.MinimumParameterCount,
                                    operands.Length);
                error = new ErrorInfo(ErrorStatus.ERROR, ErrorType.GENERIC, errorMessage);

                return error;
            }
            if (operands.Length > funcParamNames.Length)
            {
                string errorMessage =
                    string.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH,
                                    itfInfo.Name,
                                    funcParamNames.Length,
                                    operands.Length);
                error = new ErrorInfo(ErrorStatus.ERROR, ErrorType.GENERIC, errorMessage);

                return error;
            }

            // Check parameter type
            for (int i = 0; i < operands.Length; i++)
            {
                error = CheckParameter(operands[i], neededparameterType[i],
                                        funcParamNames[i], itfInfo.Name);
                if (error != null)
                {
                    break;
                }
            }

            return error;
        }

        /// <summary>
        /// Returns null for an accepted operand, otherwise an ErrorInfo naming the function, the
        /// expected type text and the lower-cased parameter name. As written, any non-null operand
        /// is accepted by the first test. A null operand fails every later test, since each needs
        /// an item of a given class or a non-null one, so it always ends in the error.
        /// </summary>
        internal static ErrorInfo CheckParameter(RTParseStackItem parameter,
                                                RTFunctionInputParameterType functionParameterType,
                                                string functionParameterName,
                                                string functionName)
        {
            // any given parameter is accepted
            if (parameter != null)
                return null;

            // everything allowed
            if (functionParameterType == RTFunctionInputParameterType.Unknown &&
                parameter != null)
                return null;

            // Scalar
            if ((functionParameterType & RTFunctionInputParameterType.Scalar)
                == RTFunctionInputParameterType.Scalar
                && parameter is RTParseStackItemNumerical)
            {
                return null;
            }

            if ((functionParameterType & RTFunctionInputParameterType.Scalar)
                == RTFunctionInputParameterType.Scalar
                && parameter is RTParseStackItemVariable)
            {
                return null;
            }

            if ((functionParameterType & RTFunctionInputParameterType.Scalar)
                == RTFunctionInputParameterType.Scalar
                && parameter is RTParseStackItemUnaryMinus)
            {
                return null;
            }

            // Analog
            if (((functionParameterType & RTFunctionInputParameterType.SyncAnalogInput)
                == RTFunctionInputParameterType.SyncAnalogInput
                || (functionParameterType & RTFunctionInputParameterType.SyncSamples)
                == RTFunctionInputParameterType.SyncSamples
                || (functionParameterType & RTFunctionInputParameterType.AsyncSamples)
                == RTFunctionInputParameterType.AsyncSamples)
                && parameter is RTParseStackItemVariable)
            {
                return null;
            }

            if (((functionParameterType & RTFunctionInputParameterType.SyncAnalogInput)
                == RTFunctionInputParameterType.SyncAnalogInput
                || (functionParameterType & RTFunctionInputParameterType.SyncSamples)
                == RTFunctionInputParameterType.SyncSamples
                || (functionParameterType & RTFunctionInputParameterType.AsyncSamples)
                == RTFunctionInputParameterType.AsyncSamples)
                && parameter is RTParseStackItemBasicOperation)
            {
                return null;
            }

            if (((functionParameterType & RTFunctionInputParameterType.SyncAnalogInput)
                == RTFunctionInputParameterType.SyncAnalogInput
                || (functionParameterType & RTFunctionInputParameterType.SyncSamples)
                == RTFunctionInputParameterType.SyncSamples
                || (functionParameterType & RTFunctionInputParameterType.AsyncSamples)
                == RTFunctionInputParameterType.AsyncSamples)
                && parameter is RTParseStackItemUnaryMinus)
            {
                return null;
            }

            // TC Angle
            if ((functionParameterType & RTFunctionInputParameterType.TcAngle)
                == RTFunctionInputParameterType.TcAngle
                && parameter is RTParseStackItemVariable)
            {
                return null;
            }

            // Cycles
            if ((functionParameterType & RTFunctionInputParameterType.Cycles)
                == RTFunctionInputParameterType.Cycles
                && parameter != null)
            {
                return null;
            }

            // if we haven't returned till here the type of the parameter didn't match
            string errorMessage =
                string.Format(Resources.IDS_ERR_FUNCTION_WRONG_PARAMETER_TYPE,
                                functionName,
                                InputParameterHelper.ConvertToString(functionParameterType),
                                functionParameterName?.ToLower());

            return new ErrorInfo(ErrorStatus.ERROR, ErrorType.GENERIC, errorMessage);
        }

        /// <summary>
        /// Builds display text by appending the localized name of every set flag, in a fixed order,
        /// separated by " / ". Unknown is compared for equality first and returns its own text
        /// alone. Example: a value with Scalar and SyncSamples set yields the Scalar text, then " /
        /// ", then the SyncSamples text. A value with none of the tested flags set returns an empty
        /// string.
        /// </summary>
        public static string ConvertToString(RTFunctionInputParameterType functionParameterType)
        {
            string outstring = string.Empty;

            if (functionParameterType == RTFunctionInputParameterType.Unknown)
            {
                outstring = Strings.IDS_RTFDB_TYPE_UNKNOWN;
                return outstring;
            }

            if ((functionParameterType & RTFunctionInputParameterType.Scalar)
                == RTFunctionInputParameterType.Scalar)
            {
                // The separator is added only when text already exists, so the first name never
                // gets a leading separator.
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_SCALAR;
            }

            if ((functionParameterType & RTFunctionInputParameterType.SyncAnalogInput)
                == RTFunctionInputParameterType.SyncAnalogInput)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_SYNC_ANALOG;
            }

            if ((functionParameterType & RTFunctionInputParameterType.TcAngle)
                == RTFunctionInputParameterType.TcAngle)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_TC_ANGLE;
            }


            if ((functionParameterType & RTFunctionInputParameterType.SyncEventInput)
                == RTFunctionInputParameterType.SyncEventInput)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_SYNC_EVENT;
            }

            if ((functionParameterType & RTFunctionInputParameterType.SyncSamples)
                == RTFunctionInputParameterType.SyncSamples)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_SYNC_SAMPLES;
            }

            if ((functionParameterType & RTFunctionInputParameterType.AsyncSamples)
                == RTFunctionInputParameterType.AsyncSamples)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_ASYNC_SAMPLES;
            }

            if ((functionParameterType & RTFunctionInputParameterType.Cycles)
                == RTFunctionInputParameterType.Cycles)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_CYCLES;
            }

            if ((functionParameterType & RTFunctionInputParameterType.FilteredSyncAnalogInput)
                == RTFunctionInputParameterType.FilteredSyncAnalogInput)
            {
                if (!String.IsNullOrEmpty(outstring))
                {
                    outstring += " / ";
                }

                outstring += Strings.IDS_RTFDB_TYPE_FILTERED_SYNC_ANALOG_INPUT;
            }
            return outstring;
        }


    }
}
