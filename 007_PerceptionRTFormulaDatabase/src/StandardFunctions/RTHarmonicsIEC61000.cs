using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.Interfaces;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Perception.RTFormulaDatabase.StandardFunctions;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    /// <summary>
    /// Represents the Info for the function
    /// </summary>
    public sealed class RTHarmonicsIEC61000Info : IRTFunctionInfo, IPreRelease {
        /// <summary>
        /// Gets the name of the function
        /// </summary>
        public String Name {
            get {
                return "HarmonicsIEC61000";
            }
        }

        /// <summary>
        /// Gets the description for this function
        /// </summary>
        public String Description {
            get {
                return String.Format(Resources.IDSDescriptionHarmonicsIEC61000,
                                    ParameterNames[0]?.ToLower());
            }
        }

        /// <summary>
        /// Gets an array that lists the data types for the parameter for this function
        /// </summary>
        public RTFunctionInputParameterType[] ParameterTypes {
            get {
                return new RTFunctionInputParameterType[] {
                                                              RTFunctionInputParameterType.SyncSamples,
                                                              RTFunctionInputParameterType.Cycles,
                                                              RTFunctionInputParameterType.Scalar
                                                          };
            }
        }
        /// <summary>
        /// Specifies the expected output of this function as <see cref="RTFunctionOutputParameterType"/>
        /// </summary>
        public RTFunctionOutputParameterType ResultValueType {
            get { return RTFunctionOutputParameterType.Spectrum; }
        }

        /// <summary>
        /// Gets a short description for each parameter.
        /// </summary>
        /// <returns>
        /// An array of string that describe each individual parameter.
        /// </returns>
        public String[] ParameterDescriptions {
            get {
                return new string[] {
                                       Resources.IDSParamInput,
                                       Resources.IDSParamCycleSourceInput,
                                       Resources.IDSParamRatedFundamentalFrequency,                                       
                                   };
            }
        }

        /// <summary>
        /// Gets the minimum number of parameter required for this function
        /// </summary>
        /// <returns>
        /// A integer that represent the minimum number of parameter required for this function.
        /// </returns>
        public int MinimumParameterCount { get { return 2; } }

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
                var error = String.Format(Resources.IDS_ERR_FUNCTION_WRONG_ARGUMENT_COUNT, Name, MinimumParameterCount, 0);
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
                function = new RTHarmonicsIEC61000(mf, channel, operands, this);
            }

            return function;
        }

        /// <summary>
        /// Gets the category of the function
        /// </summary>
        public string Category {
            get { return Resources.IDSCategoryCycle; }
        }

        /// <summary>
        /// Gets an example of how to use this function
        /// </summary>
        public string Example {
            get {
                return String.Format(Resources.IDSExampleHarmonicsIEC61000,
                                     Name,
                                     ParameterNames[0]?.ToLower(),
                                     ParameterNames[1]?.ToLower(),
                                     ParameterNames[2]?.ToLower());
            }
        }

        /// <summary>
        /// Gets an array of string representing the parameters required for this function
        /// </summary>
        public string[] ParameterNames {
            get {
                return new string[] {
                                        Resources.IDSParamNameInput1,
                                        Resources.IDSParamNameCycleDetectSignal,                                        
                                        Resources.IDSParamNameRatedFundamentalFrequency,                                       
                                    };
            }
        }
    }

    /// <summary>
    /// Represents the function HarmonicsIEC61000
    /// </summary>
    public class RTHarmonicsIEC61000 : RTFunctionBase {
        #region Construction
        /// <summary>
        /// Contructs a new instance of the RTHarmonicsIEC61000 class.
        /// </summary>
        /// <param name="mf">The current RTbase instance.</param>
        /// <param name="channel">          The control responsible for this  function.</param>
        /// <param name="operands">         The operands expected.</param>
        /// <param name="functionInfo">     the RTFunctionInfo describing this function</param>
        internal RTHarmonicsIEC61000(IRTFormulaDBWrapper mf, RTFormulaChannel channel,RTParseStackItem[] operands,  IRTFunctionInfo functionInfo)
            : base(mf, channel, operands, functionInfo) {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The function to execute.
        /// </summary>
        protected override CtrlRTFormulaDBOperation Operation {
            get { return CtrlRTFormulaDBOperation.RTFDB_BLKOP_HARMONICSIEC61000_Calc; }
        }
        #endregion
    }
}
