/*
 * Validates the operands shared by the cycle statistic functions (a sample input plus a cycle
 * source), and then calls an abstract factory that each derived descriptor overrides to build its
 * own function object. The public CreateRTFunction checks the count and types against
 * ParameterNames and ParameterTypes, and only then hands over to the three-argument overload.
 * Derived classes supply only Name, Description, Example and that factory.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.RTFormulaDatabase.StandardFunctions {
    public abstract class RTCycleParamBaseInfo : IRTFunctionInfo  {

        /// <summary>
        /// Reached only after all validation passes, with the same operands array; derived classes
        /// return their concrete function object here.
        /// </summary>
        internal abstract RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel,
                                                                  RTParseStackItem[] operands);
        public abstract string Name { get; }
        public abstract string Description { get; }
        /// <summary>
        /// Entry i is matched against operand i during validation, so an override must keep the
        /// same length and order as ParameterNames.
        /// </summary>
        public virtual RTFunctionInputParameterType[] ParameterTypes {
            get {
                return new RTFunctionInputParameterType[] {
                                                              RTFunctionInputParameterType.SyncSamples,
                                                              RTFunctionInputParameterType.Cycles
                                                          };
            }
        }
        public RTFunctionOutputParameterType ResultValueType {
            get { return RTFunctionOutputParameterType.AsyncSamples; }
        }
        public String[] ParameterDescriptions {
            get {
                return new string[] { Resources.IDSParamInput, Resources.IDSParamCycleSource };
            }
        }
        /// <summary>
        /// Both parameters are required, and ParameterNames has two entries, so any operand count
        /// other than two is rejected.
        /// </summary>
        public int MinimumParameterCount { get { return 2; } }
        public RTFDBChannelBase CreateRTFunction(IRTFormulaDBWrapper mf, RTFormulaChannel channel, int lineNr, String name,
                                                             RTParseStackItem[] operands, out ErrorInfo errorInfo) {
            var function = (RTFDBChannelBase) null;
            errorInfo = null;

            Contract.Assert(operands != null);

            // A null array is reported as an argument count error instead of being thrown, so the
            // caller still receives an ErrorInfo.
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
                    // With a minimum of two and at most two operands, every operand is checked,
                    // nulls included: i=0 gives 1<=2 and i=1 gives 2<=2.
                    if (i + 1 <= MinimumParameterCount || operands[i] != null) {
                        errorInfo = InputParameterHelper.CheckParameter(operands[i], ParameterTypes[i], ParameterNames[i], Name);
                        // Stops at the first failing parameter, so errorInfo describes only that
                        // one.
                        if (errorInfo != null) {
                            break;
                        }
                    }
                }
            }

            // The result stays null whenever errorInfo is set.
            if (errorInfo == null) {
                function = CreateRTFunction(mf, channel, operands);
            }

            return function;
        }


        public string Category { get { return Resources.IDSCategoryCycle; } }
        public abstract string Example { get; }
        /// <summary>
        /// Its length caps the operand count accepted above.
        /// </summary>
        public string[] ParameterNames {
            get {
                return new String[] {
                                   Resources.IDSParamNameInput1,
                                   Resources.IDSParamNameCycleDetectSignal,
                               };
            }
        }
    }


}
