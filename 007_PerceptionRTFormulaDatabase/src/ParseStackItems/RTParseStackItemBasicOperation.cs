/*
 * Base for two-operand arithmetic items: it owns both operand subtrees, forwards their
 * source-change events, mirrors their combined errors, and deploys them bottom-up before adding
 * one function node whose operation code comes from the subclass's BinaryOper. Operand order is
 * kept everywhere, with the left operand as argument 0 and as the first node argument.
 */
using System.Collections.Generic;
using Perception.Core.FormulaParser;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    abstract class RTParseStackItemBasicOperation : RTParseStackItem
    {
        protected RTParseStackItem m_LeftOperand;
        protected RTParseStackItem m_RightOperand;
        /// <summary>
        /// Both operands must be RTParseStackItem instances, as the subscriptions below dereference
        /// them; the initial OperandErrorStatusChanged call copies errors the operands already had
        /// before the events were hooked.
        /// </summary>
        public RTParseStackItemBasicOperation(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem LeftOperand, IParseStackItem RightOperand)
            :base(mf, sources, channel, null)
        {
            m_LeftOperand = LeftOperand as RTParseStackItem;
            m_RightOperand = RightOperand as RTParseStackItem;

            m_LeftOperand.SourceChanged += new SourceChangedDelegate(OperandSourceChanged);
            m_RightOperand.SourceChanged += new SourceChangedDelegate(OperandSourceChanged);
            m_LeftOperand.ErrorInfos.ErrorInfosChanged += new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            m_RightOperand.ErrorInfos.ErrorInfosChanged += new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            OperandErrorStatusChanged();
        }
        /// <summary>
        /// Unhooks before disposing the operands, since this item owns both subtrees.
        /// </summary>
        public override void Dispose()
        {
            m_LeftOperand.SourceChanged -= new SourceChangedDelegate(OperandSourceChanged);
            m_RightOperand.SourceChanged -= new SourceChangedDelegate(OperandSourceChanged);
            m_LeftOperand.ErrorInfos.ErrorInfosChanged -= new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            m_RightOperand.ErrorInfos.ErrorInfosChanged -= new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            m_LeftOperand.Dispose();
            m_RightOperand.Dispose();
            base.Dispose();
        }
        /// <summary>
        /// Rebuilds the error set from scratch: the left errors are copied silently and only the
        /// right copy raises the event, so one operand change causes one notification.
        /// </summary>
        private void OperandErrorStatusChanged()
        {
            ErrorInfos.ClearErrors();
            ErrorInfos.SetErrorsNoEvent(m_LeftOperand.ErrorInfos);
            ErrorInfos.SetErrors(m_RightOperand.ErrorInfos);
        }
        private void OperandSourceChanged()
        {
            this.FireSourceChanged();
        }
        public override bool CanDeployToMainframe()
        {
            // Both operands must be deployable; the right is checked only when the left passes.
            bool okToDeploy = false;
            okToDeploy = m_LeftOperand.CanDeployToMainframe();
            if (okToDeploy)
                okToDeploy = m_RightOperand.CanDeployToMainframe();

            return okToDeploy;
        }
        protected abstract CtrlRTFormulaDBOperation BinaryOper
        {
            get;
        }
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            // Children are added first with topOfStack false, so only the outermost item is
            // treated as the top; a cwFault from either stops the build, while any other result
            // lets it go on to the function node.
            CtrlRTFormulaDBResult result = m_LeftOperand.AddNodesToMainframe(false);
            if (result == CtrlRTFormulaDBResult.cwFault)
                return result;
            result = m_RightOperand.AddNodesToMainframe(false);
            if (result == CtrlRTFormulaDBResult.cwFault)
                return result;
            int nFormulaId = FormulaID;
            int nNodeId = NodeId;
            int nArgument1NodeId = m_LeftOperand.NodeId;
            int nArgument2NodeId = m_RightOperand.NodeId;
            // The left node ID is the first argument, which fixes the order for subtraction and
            // division.
            return MainFrame.RTFDBAddFunctionNode(nFormulaId, nNodeId, BinaryOper, new List<int>() { nArgument1NodeId, nArgument2NodeId });
            
        }
        public override ErrorInfos CheckFunctionParameterDeployment()
        {
            // Right operand errors are merged into the object the left operand returned.
            ErrorInfos retValue = m_LeftOperand.CheckFunctionParameterDeployment();
            retValue.SetErrors(m_RightOperand.CheckFunctionParameterDeployment());
            return retValue;
        }
        public override bool ContainsNode(int nodeId)
        {
            // Checks each operand's own NodeId and its subtree, but not this item's NodeId.
            if (m_LeftOperand.NodeId == nodeId || m_LeftOperand.ContainsNode(nodeId))
                return true;
            if (m_RightOperand.NodeId == nodeId || m_RightOperand.ContainsNode(nodeId))
                return true;
            return false;
        }
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            // Search order is left subtree, right subtree, then the base lookup for this item.
            RTParseStackItem parseStackItem = m_LeftOperand.ParseItemFromNode(nodeId);
            if( parseStackItem == null)
                parseStackItem = m_RightOperand.ParseItemFromNode(nodeId);
            if (parseStackItem == null)
                parseStackItem = base.ParseItemFromNode(nodeId);
            return parseStackItem;
        }
        internal override RTParseStackItem GetArgument(int nIndex)
        {
            // Index 0 is the left operand, 1 the right; any other index gives null.
            if (nIndex == 0) return m_LeftOperand;
            if (nIndex == 1) return m_RightOperand;
            return null;
        }
    }
}
