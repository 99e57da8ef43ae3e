/*
 * Serves as the shared base for channels of a real-time formula database that deploy nodes to a
 * mainframe. Each instance takes a node ID from the sources manager at construction and reads its
 * name, units, colour and flags from an optional formula channel. After deployment,
 * CheckFunctionParameterDeployment asks the mainframe for the node's function parameters. For
 * every scalar parameter that the mainframe adjusted to a system limit, it builds a warning.
 * Derived classes supply the operand list, which is used both for those warnings and for the
 * recursive node lookups.
 */
using System;
using System.Collections.Generic;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.FormulaDatabase.Tokenizer;
using Perception.Interfaces.RTFormulas;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.Properties;
using Win32 = Perception.Win32;

namespace Perception.RTFormulaDatabase
{
    public abstract class RTFDBChannelBase : IDisposable
    {
        /// <summary>
        /// Stays -1 until the constructor assigns an ID, and remains -1 when no sources manager is
        /// given.
        /// </summary>
        private int m_ID = -1;
        /// <summary>
        /// Caches the result of the scalar-parameter scan; null means the scan has not run yet.
        /// </summary>
        private bool? m_bHasFunctionScalars = null;

        #region Events

        internal event SourceChangedDelegate SourceChanged;

        #endregion

        #region Constructor / Initializers

        internal RTFDBChannelBase(IRTFormulaDBWrapper mf, 
                                  IRTFSourcesManaged sources,
                                  RTFormulaChannel formulaChannel, 
                                  IRTFunctionInfo functionInfo)
        {
            this.MainFrame = mf;
            this.FormulaChannel = formulaChannel;
            this.FunctionInfo = functionInfo;

            // Without a sources manager the channel gets ID -1, so NodeId and NodeName report -1.
            this.AssignID((sources != null) ? sources.GenerateID() : -1);
        }
        #endregion

        #region Abstract methods

        public abstract bool CanDeployToMainframe();
        public abstract CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack);
        protected abstract List<RTParseStackItem> GetFunctionOperands();

        #endregion

        #region Methods

        public virtual void AssignID(int id)
        { 
            this.m_ID = id;
        }

        public void FireSourceChanged()
        {
            SourceChanged?.Invoke();
        }

        public virtual void Dispose()
        {

        }

        private bool HasFunctionScalars()
        {
            // FunctionInfo has a private setter and is set only in the constructor, so the cached
            // answer never needs resetting.
            if(!this.m_bHasFunctionScalars.HasValue)
            { 
                this.m_bHasFunctionScalars = HasFunctionScalarsInternal();
            }
            return (this.m_bHasFunctionScalars.Value);
        }

        private bool HasFunctionScalarsInternal()
        {
            IRTFunctionInfo ftnInfo = this.FunctionInfo;
            if (ftnInfo == null) return (false);
            RTFunctionInputParameterType[] functionTypes = ftnInfo.ParameterTypes;
            if (functionTypes == null || functionTypes.Length == 0) return (false);

            foreach (RTFunctionInputParameterType parameterType in functionTypes)
            {
                // Parameter types are tested as flags, so a type that combines Scalar with other
                // bits still counts.
                if((parameterType & RTFunctionInputParameterType.Scalar) == RTFunctionInputParameterType.Scalar)
                {
                    return (true);
                }
            }
            return (false);
        }
        /// <summary>
        /// Returns an empty ErrorInfos unless the function has scalar parameters, the mainframe
        /// query succeeds, and at least one parameter was adjusted to a system limit.
        /// </summary>
        public virtual ErrorInfos CheckFunctionParameterDeployment()
        {
            ErrorInfos errorInfos = new ErrorInfos();
            if (!this.HasFunctionScalars()) return (errorInfos);

            int nodeID = this.NodeId;
            if (this.MainFrame.RTFDBGetFunctionNodeParameters(nodeID, out List<RTFDBFunctionParameter> parameters) != CtrlRTFormulaDBResult.Success)
            {
                return (errorInfos);
            }
            if (parameters == null || parameters.Count == 0) return (errorInfos);

            // A cheap pre-scan, so that names and operands are only fetched when at least one
            // warning will be produced.
            bool hasAdjustments = false;
            foreach (RTFDBFunctionParameter parameter in parameters)
            {
                if(parameter.Status == CtrlRTFormulaDBParamStatus.AdjustedToSystemLimit)
                {
                    hasAdjustments = true;
                    break;
                }
            }
            if (!hasAdjustments) return (errorInfos);
            return (AddFunctionParameterAdjustmentErrorInfo(errorInfos, parameters));
        }

        private ErrorInfos AddFunctionParameterAdjustmentErrorInfo(ErrorInfos errorInfos, List<RTFDBFunctionParameter> functionParameters)
        {
            IRTFunctionInfo ftnInfo = this.FunctionInfo;
            if (ftnInfo == null) return (errorInfos);
            string[] parameterNames = ftnInfo.ParameterNames;
            // Gives up if the mainframe reports more parameters than the function has names,
            // because names are matched to parameters by position.
            if (parameterNames == null || parameterNames.Length == 0 || functionParameters.Count > parameterNames.Length) return (errorInfos);
            List<RTParseStackItem> functionOperands = GetFunctionOperands();
            if (functionOperands == null) return (errorInfos);

            // Parameters, names and operands are matched by index; with 3 reported parameters but
            // 2 operands, only the first two are checked.
            int count = Math.Min(functionParameters.Count, functionOperands.Count);
            for (int i = 0; i < count; i++)
            {
                RTFDBFunctionParameter ftnParameter = functionParameters[i];
                if(ftnParameter.Status == CtrlRTFormulaDBParamStatus.AdjustedToSystemLimit)
                {
                    // Each adjusted parameter becomes one warning, combining the lower-cased
                    // parameter name, the requested value text, the function name and the trimmed
                    // actual value.
                    string errorMessage = string.Format(Resources.IDS_ERROR_PARAM_ADJUSTED, 
                                                        parameterNames[i]?.ToLower(), 
                                                        GetAdjustedParamText(functionOperands[i], ftnParameter.RequestedValue), 
                                                        ftnInfo.Name, 
                                                        ConvertToNiceValue(ftnParameter.ActualValue), 
                                                        Environment.NewLine);
                    errorInfos.SetErrorNoEvent(ErrorStatus.Warning, ErrorType.Limit_WillBeRestricted, errorMessage);
                }
            }
            return (errorInfos);
        }

        /// <summary>
        /// A variable operand shows its source entry name together with the value, as '{name}' =
        /// '2.5'; any other operand shows only '2.5'.
        /// </summary>
        private object GetAdjustedParamText(RTParseStackItem parseStackItem, double requestedValue)
        {
            string actualValueText = ConvertToNiceValue(requestedValue);
            if(parseStackItem is RTParseStackItemVariable)
            { 
                return string.Format("'{0}' = '{1}'", ((RTParseStackItemVariable)parseStackItem).SourceEntryName, actualValueText);
            }
            return string.Format("'{0}'", actualValueText);
        }

        /// <summary>
        /// Formats with ten decimals and then strips trailing zeros. For example, 2.5 becomes
        /// "2.5000000000", nine zeros are counted and the result is "2.5". For 3.0, all ten
        /// decimals are zero, so the count is increased by the separator length as well, and
        /// "3.0000000000" becomes "3".
        /// </summary>
        private string ConvertToNiceValue(double dValue)
        {
            string sValue = dValue.ToString("F10");
            int count = 0;
            for(int i = sValue.Length - 1; i >= 0; i--)
            {
                if(sValue[i] != '0')
                { 
                    if(count == 10)
                    { 
                        // Drops the decimal separator too when every decimal digit was zero, using
                        // the current culture's separator length.
                        count += System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator.Length;
                    }
                    break;
                }
                count++;
            }
            if(count > 0)
            { 
                sValue = sValue.Remove(sValue.Length - count, count);
            }
            return (sValue);
        }

        /// <summary>
        /// By default the channel describes itself as a formula object channel. Its node ID serves
        /// as the channel ID, with no bit (-1) and no constant (NaN).
        /// </summary>
        public virtual CtrlRTFormulaDBResult GetInputSourceInfo(out CtrlRTFormulaDBSourceType sourceTypeIn, out int recorderIdIn, out int channelIdIn, out int bitIdIn, out double constVal)
        {
            sourceTypeIn = CtrlRTFormulaDBSourceType.FormulaObjChannel;
            recorderIdIn = this.RecorderIndex;
            int nodeID = this.NodeId;
            channelIdIn = nodeID;
            bitIdIn = -1;
            constVal = double.NaN;
            return (CtrlRTFormulaDBResult.Success);
        }

        /// <summary>
        /// Any source type other than outputs or linked raises an assertion and returns Unset.
        /// </summary>
        protected CtrlRTFormulaDBSourceType ConvertSourceTypeTypeToSourceType(RTFSourceType sourceType)
        {
            CtrlRTFormulaDBSourceType inputType = CtrlRTFormulaDBSourceType.Unset;
            switch (sourceType)
            {
                case RTFSourceType.OutputsSource: inputType = CtrlRTFormulaDBSourceType.OutputObjChannel; break;
                case RTFSourceType.LinkedSource: inputType = CtrlRTFormulaDBSourceType.FormulaObjChannel; break;
            default:
                    Win32.percLib32.PERC_ASSERT_FAILURE_MSG(string.Format("Error: Unexpected RTF source type: {0}", sourceType));
                    break;
            }
            return (inputType);
        }

        /// <summary>
        /// Searches each operand directly and then through its own subtree, so nested nodes are
        /// found as well.
        /// </summary>
        public virtual bool ContainsNode(int nodeId)
        {
            List<RTParseStackItem> operands = this.GetFunctionOperands();
            if (operands == null) return (false);

            foreach (RTParseStackItem operand in operands)
            {
                if (operand.NodeId == nodeId || operand.ContainsNode(nodeId)) return (true);
            }
            return (false);
        }

        /// <summary>
        /// Returns the operand whose ID matches, or descends into the first operand whose subtree
        /// contains the node; null if none does.
        /// </summary>
        internal virtual RTParseStackItem ParseItemFromNode(int nodeId)
        {
            List<RTParseStackItem> operands = this.GetFunctionOperands();
            if (operands == null) return (null);

            foreach (RTParseStackItem operand in operands)
            {
                if (operand.NodeId == nodeId) return (operand);
                if (operand.ContainsNode(nodeId)) return (operand.ParseItemFromNode(nodeId));
            }
            return (null);
        }

        internal virtual RTParseStackItem GetArgument(int nIndex)
        { 
            return (null);
        }
        #endregion

        #region Properties

        internal IRTFormulaDBWrapper MainFrame  { get; private set; }
        internal RTFormulaChannel FormulaChannel { get; private set; }
        internal IRTFunctionInfo FunctionInfo { get; private set; }

        /// <summary>
        /// This and the properties below fall back to -1, an empty string, false or Color.Empty
        /// when there is no formula channel.
        /// </summary>
        internal int FormulaID
        {
            get
            {
                if (this.FormulaChannel != null)
                {
                    return (this.FormulaChannel.FormulaID);
                }
                return (-1);
            }
        }

        internal int LineNumber
        {
            get
            {
                if (this.FormulaChannel != null)
                {
                    return (this.FormulaChannel.LineNumber);
                }
                return (-1);
            }
        }

        internal string Name
        {
            get
            {
                if (this.FormulaChannel != null)
                {
                    return (this.FormulaChannel.Name);
                }
                return (string.Empty);
            }
        }

        internal string Expression
        {
            get
            {
                if (this.FormulaChannel != null)
                {
                    return (this.FormulaChannel.Expression);
                }
                return (string.Empty);
            }
        }
        internal virtual int NodeId
        {
            get 
            { 
                return (this.m_ID);
            }
        }

        internal virtual string NodeName
        {
            get
            {
                return (this.m_ID.ToString());
            }
        }

        internal virtual int RecorderIndex
        {
            get
            {
                return (-1);
            }
        }

        internal string Units
        {
            get 
            {
                if(this.FormulaChannel != null)
                {
                    return (this.FormulaChannel.Units);
                }
                return (string.Empty);
            }
        }

        internal bool PublishToFieldBus
        {
            get
            { 
                return (this.FormulaChannel != null && this.FormulaChannel.PublishToFieldBus);
            }
        }

        internal bool StorageEnabled
        {
            get
            {
                return (this.FormulaChannel != null && this.FormulaChannel.StorageEnabled);
            }
        }

        internal System.Drawing.Color PrimaryColor
        {
            get
            { 
                if(this.FormulaChannel != null)
                { 
                    return (this.FormulaChannel.PrimaryColor);
                }

                return (System.Drawing.Color.Empty);
            }
        }
        #endregion
    }
}
