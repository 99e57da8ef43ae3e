using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.RTFormulaDatabase.StandardFunctions;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    /// <summary>
    /// Provides the process and property information for the CycleDetect function
    /// </summary>
    public sealed class RTCycleDetectInfo : IRTFunctionInfo {
        /// <summary>
        /// Gets the name of function as a string
        /// </summary>
        public String Name { get { return "CycleDetect"; } }

        /// <summary>
        /// Gets the description for this function
        /// </summary>
        public String Description {
            get {
                return String.Format(Resources.IDSDescriptionCycleDetect,
                                     Environment.NewLine,
                                     ParameterNames[4],
                                     ParameterNames[5]);
            }
        }

        /// <summary>
        /// Gets an array that lists the data types for the parameter for this function
        /// </summary>
        public RTFunctionInputParameterType[] ParameterTypes {
            get {
                return new RTFunctionInputParameterType[] {
                                                              RTFunctionInputParameterType.FilteredSyncAnalogInput,
                                                              RTFunctionInputParameterType.Scalar,
                                                              RTFunctionInputParameterType.Scalar,          
                                                              RTFunctionInputParameterType.Scalar, 
                                                              RTFunctionInputParameterType.Scalar, 
                                                              RTFunctionInputParameterType.Scalar,
                                                              RTFunctionInputParameterType.Scalar
                                                          };
            }
        }
        /// <summary>
        /// Specifies the expected output of this function as <see cref="RTFunctionOutputParameterType"/>
        /// </summary>
        public RTFunctionOutputParameterType ResultValueType {
            get { return RTFunctionOutputParameterType.Cycles; }
        }

        /// <summary>
        /// Gets a short description for each parameter.
        /// </summary>
        /// <returns>An array of string that describe each individual parameter.</returns>
        public String[] ParameterDescriptions {
            get {
                return new string[] { Resources.IDSParamFilteredAnalogInput,
                                      Resources.IDSParamCycleDetectNumberOfCycles,
                                      Resources.IDSParamCycleDetectLevel,
                                      Resources.IDSParamCycleDetectHysteresis,
                                      Resources.IDSParamCycleDetectHoldOff,
                                      Resources.IDSParamDirection,
                                      Resources.IDSParamTimeout 
                };
            }
        }

        /// <summary>
        /// Gets the minimum number of parameter required for this function
        /// </summary>
        /// <returns>A integer that represent the minimum number of parameter required for this function.</returns>
        public int MinimumParameterCount { get { return 1; } }

        /// <summary>
        /// Creates a RTFunction Instance
        /// </summary>
        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, String name,
                                                 RTParseStackItem[] operands, out ErrorInfo errorInfo) {
            var function = (RTFDBChannelBase) null;
            errorInfo = null;

            Contract.Assert(operands != null);

            if (operands == null) {
                Debug.Assert(false);
                var error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, 1, 0);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.User, error);
            } else if (operands.Length < MinimumParameterCount) {
                var error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, MinimumParameterCount, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.User, error);
            } else if (operands.Length > ParameterNames.Length) {
                var error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT_TOO_MUCH, Name,
                                          ParameterNames.Length, operands.Length);
                errorInfo = new ErrorInfo(ErrorStatus.Error, ErrorType.User, error);
            } else {
                for (int i = 0; i < operands.Length; i++) {
                    if (i + 1 <= MinimumParameterCount || operands[i] != null) {
                        errorInfo = InputParameterHelper.CheckParameter(operands[i], ParameterTypes[i], ParameterNames[i], Name);
                        if (errorInfo != null) {
                            break;
                        }
                    }
                }
            }

            if (errorInfo == null) {
                function = new RTCycleDetect(mf, channel, operands, this);
            }
            return function;
        }

        /// <summary>
        /// Gets the category of this function
        /// </summary>
        public string Category { get { return Resources.IDSCategoryCycle; } }
       


        /// <summary>
        /// Gets an example of how to use this function
        /// </summary>
        public string Example {
            get {
                return String.Format(Resources.IDSExampleCycleDetect, Name);
            }
        }
        /// <summary>
        /// Gets an array of string representing the parameters required for this function
        /// </summary>
        public string[] ParameterNames {
            get {
                return new String[] {
                                   Resources.IDSParamNameInput1,
                                   Resources.IDSParamNameNumberOfCycles,
                                   Resources.IDSParamNameLevel,
                                   Resources.IDSParamNameHysteresis,
                                   Resources.IDSParamNameHoldOffTime,
                                   Resources.IDSParamNameDirection,
                                   Resources.IDSParamNameTimeout
                               };
            }            
        }
    }

    /// <summary>
    /// Represents the class for the CycleDetect RTFunction
    /// </summary>
    public class RTCycleDetect : RTFunctionBase {
        #region Construction
        /// <summary>
        /// Contructs a new instance of the RTCycleDetect class.
        /// </summary>    
        /// <param name="mf">The current RTFormuladb instance.</param>
        /// <param name="channel">          The channel this RTFunction runs on.</param>
        /// <param name="operands">         The operands for this function.</param>
        /// <param name="functionInfo">     the RTFunctionInfo describing this function</param>
        internal RTCycleDetect(IRTFormulaDBWrapper mf, RTFormulaChannel channel,RTParseStackItem[] operands,  IRTFunctionInfo functionInfo)
            : base(mf, channel, operands,  functionInfo) {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Specifies the enumerator to execute the RTFunction.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation {
            get { return CtrlRTFormulaDBOperation.RTFDB_BLKOP_CYCLEDETECT_SC_Calc; }
        }
        #endregion
    }
}
