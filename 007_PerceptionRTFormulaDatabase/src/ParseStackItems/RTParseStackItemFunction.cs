/*
 * Represents a named function call in a parsed formula: it pairs the function-name item with an
 * optional argument list and, at construction, asks the function registry to build a runtime
 * function object that then performs all deployment. Errors from that creation step are kept in
 * m_CreateFunctionErrorInfos and merged with every argument's errors whenever an argument's errors
 * change. Source-change notifications from the argument list are forwarded to this item's
 * listeners, and node IDs assigned to this item are passed on to the runtime function.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Perception.FormulaDatabase.Support;
using Perception.Core.FormulaParser;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;
using Perception.RTFormulaDatabase.Functions;
using Perception.Win32;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemFunction : RTParseStackItem
    {
        private RTParseStackItemFunctionName m_FunctionName;
        private RTParseStackItemArguments m_Arguments;
        /// <summary>
        /// Runtime function object created from the registry; null when the name is unknown or
        /// creation failed, which blocks deployment.
        /// </summary>
        private RTFDBChannelBase m_Function;
        /// <summary>
        /// Errors from CreateFunction, kept so every error rebuild can include them.
        /// </summary>
        private ErrorInfos m_CreateFunctionErrorInfos;
        public RTParseStackItemFunction(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem FunctionName)
            :this(mf, sources, channel, FunctionName, null)
        {
        }
        public RTParseStackItemFunction(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem FunctionName, IParseStackItem Arguments)
            : base(mf, sources, channel, null)
        {
            m_FunctionName = FunctionName as RTParseStackItemFunctionName;
            m_Arguments = Arguments as RTParseStackItemArguments;
            // Error events are hooked per argument only for the non-null slots present at this
            // point.
            if (m_Arguments != null)
            {
                m_Arguments.SourceChanged += new SourceChangedDelegate(FunctionSourceChanged);
                foreach (RTParseStackItem item in m_Arguments.Arguments)
                {
                    if (item != null)
                    {
                        item.ErrorInfos.ErrorInfosChanged += new ErrorInfos.ErrorInfosChangedEvent(ArgumentsErrorStatusChanged);
                    }
                }
            }
            // CreateFunction must run before the error rebuild, which reads its result.
            m_CreateFunctionErrorInfos = CreateFunction();
            ArgumentsErrorStatusChanged();
        }
        internal override string NodeName
        {
            get { return m_FunctionName.FunctionName; }
        }
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            // Looks at this item first, then searches the arguments.
            RTParseStackItem parseStackItem = base.ParseItemFromNode(nodeId);
            if (parseStackItem == null)
            {
                parseStackItem = this.m_Arguments;
                if (parseStackItem != null)
                    parseStackItem = parseStackItem.ParseItemFromNode(nodeId);
            }
            return parseStackItem;
        }
        public override void AssignID(int id)
        {
            // The runtime function receives the same ID as this item.
            base.AssignID(id);
            if (m_Function != null)
            {
                m_Function.AssignID(id);
            }
        }
        public override bool CanDeployToMainframe()
        {
            if (m_Function == null)
            {
                return false;
            }
            return m_Function.CanDeployToMainframe();
        }
        /// <summary>
        /// Without a runtime function nothing is added and OK is returned; otherwise deployment is
        /// fully delegated.
        /// </summary>
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            CtrlRTFormulaDBResult retValue = CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_OK;
            if (m_Function != null)
                retValue = m_Function.AddNodesToMainframe(topOfStack);
            return retValue;
        }
        public override ErrorInfos CheckFunctionParameterDeployment()
        {
            // An empty ErrorInfos is returned when no runtime function exists.
            ErrorInfos errorInfos = new ErrorInfos();
            if (m_Function != null)
                errorInfos = m_Function.CheckFunctionParameterDeployment();
            return errorInfos;
        }
        public override bool ContainsNode(int nodeId)
        {
            // Only the runtime function's node tree is searched; the argument items are not
            // checked directly.
            if (m_Function != null)
            {
                if (m_Function.NodeId == nodeId || m_Function.ContainsNode(nodeId))
                    return true;
            }
            return false;
        }
        private void ArgumentsErrorStatusChanged()
        {
            // Rebuilds silently from the creation errors plus each non-null argument's errors,
            // then fires once.
            ErrorInfos.ClearErrors();
            ErrorInfos.SetErrorsNoEvent(m_CreateFunctionErrorInfos);
            if (m_Arguments != null)
            {
                foreach (RTParseStackItem item in m_Arguments.Arguments)
                {
                    if (item != null)
                    {
                        ErrorInfos.SetErrorsNoEvent(item.ErrorInfos);
                    }
                }
            }
            ErrorInfos.FireErrorInfosChanged();
        }
        private void FunctionSourceChanged()
        {
            this.FireSourceChanged();
        }
        public override void Dispose()
        {
            // Unhooks the same events the constructor hooked, then disposes and drops both owned
            // objects; the null checks make a second call do nothing.
            if (m_Arguments != null)
            {
                m_Arguments.SourceChanged -= new SourceChangedDelegate(FunctionSourceChanged);
                foreach (RTParseStackItem item in m_Arguments.Arguments)
                {
                    if (item != null)
                    {
                        item.ErrorInfos.ErrorInfosChanged -= new ErrorInfos.ErrorInfosChangedEvent(ArgumentsErrorStatusChanged);
                    }
                }

                m_Arguments.Dispose();
                m_Arguments = null;
            }
            if (m_Function != null)
            {
                m_Function.Dispose();
                m_Function = null;
            }
        }
        private void LogException(string Function, Exception ex)
        {
            // {0} is the line break, so the output is the label and function name, then the
            // message, then the stack trace on separate lines; a null function-name item prints an
            // empty name.
            Trace.WriteLine(String.Format(@"RTFDB: {1} of function {2}{0}{3}{0}{4}", System.Environment.NewLine, Function, m_FunctionName?.FunctionName, ex.Message, ex.StackTrace));
        }
        internal override RTParseStackItem GetArgument(int nIndex)
        {
            // Out-of-range indexes give null, and so does an in-range slot for an omitted
            // argument.
            RTParseStackItemArguments arguments = m_Arguments;
            if (arguments == null) return null;
            if (nIndex < 0 || nIndex >= arguments.Arguments.Count) return null;
            return arguments.Arguments[nIndex];
        }
        private ErrorInfos CreateFunction()
        {
            ErrorInfos retValue = new ErrorInfos();
            int parCount = 0;
            int maxParameterCount = 0;
            try
            {
                // Runs only while no runtime function exists yet.
                if (m_Function == null)
                {
                    RTParseStackItem[] arguments = null;
                    if (m_Arguments != null)
                    {
                        // Null slots are passed along too, so omitted arguments count: [null,
                        // null, x] gives parCount 3.
                        arguments = m_Arguments.Arguments.ToArray();
                        parCount = arguments.Length;
                    }
                    // The registry is indexed by the function name text; null means no function of
                    // that name is known.
                    IRTFunctionInfo functionInfo = RTFunctionInfos.Instance[m_FunctionName.FunctionName];
                    if (functionInfo == null)
                    {
                        string errorMessage = String.Format(Perception.RTFormulaDatabase.Properties.Resources.IDS_ERR_FUNCTION_DOESNT_EXIST, m_FunctionName.FunctionName);
                        retValue.SetError(ErrorStatus.FORMULA_SYNTAX_ERROR, ErrorType.INVALID_IDENTIFIER, errorMessage);
                    }
                    else
                    {
                        ErrorInfo errorInfo = null;
                        // The factory receives the mainframe, channel, line number, item name and
                        // argument array, and reports a problem through errorInfo.
                        m_Function = functionInfo.CreateRTFunction(this.MainFrame, this.FormulaChannel, this.LineNumber, this.Name, arguments, out errorInfo);
                        maxParameterCount = functionInfo.MinimumParameterCount;
                        if (m_Function != null)
                            m_Function.AssignID(NodeId);
                        // A factory error takes precedence; the count check runs only when the
                        // factory reported none.
                        if (errorInfo != null)
                        {
                            retValue.SetError(errorInfo.ErrorStatus, errorInfo.ErrorType, errorInfo.ErrorMessage);
                        }
                        else
                        {
                            // maxParameterCount holds the registry's MinimumParameterCount: with a
                            // minimum of 2 and one argument, an invalid-argument syntax error is
                            // set.
                            if (parCount < maxParameterCount)
                            {
                                string errorMessage = String.Format(Perception.RTFormulaDatabase.Properties.Resources.IDS_ERR_FUNCTION_ARGUMENT_COUNT, parCount, m_FunctionName.FunctionName, maxParameterCount);
                                retValue.SetError(ErrorStatus.FORMULA_SYNTAX_ERROR, ErrorType.INVALID_ARGUMENT, errorMessage);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null function-name item, is reported and
                // logged, and the errors gathered before it are returned.
                percLib32.PERC_ASSERT_FAILURE_EXCEPTION(ex);
                LogException(@"CreateFunction", ex);
            }
            return retValue;
        }
    }
}
