/*
 * Negates a single operand subtree: it owns the operand, forwards its source changes, mirrors its
 * errors, and deploys it before adding a one-argument negate function node.
 */
using System.Collections.Generic;
using Perception.Core.FormulaParser;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemUnaryMinus : RTParseStackItem
    {
        protected RTParseStackItem m_Operand;
        private IRTFSourcesManaged m_Sources;
        /// <summary>
        /// The operand must be an RTParseStackItem; the initial OperandErrorStatusChanged copies
        /// errors it already had.
        /// </summary>
        public RTParseStackItemUnaryMinus(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem operand)
            : base(mf, sources, channel, null)
        {
            this.m_Sources = sources;
            m_Operand = operand as RTParseStackItem;
            m_Operand.SourceChanged += new SourceChangedDelegate(OperandSourceChanged);
            m_Operand.ErrorInfos.ErrorInfosChanged += new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            OperandErrorStatusChanged();
        }
        public override void Dispose()
        {
            // Unhooks before disposing the owned operand.
            m_Operand.SourceChanged -= new SourceChangedDelegate(OperandSourceChanged);
            m_Operand.ErrorInfos.ErrorInfosChanged -= new ErrorInfos.ErrorInfosChangedEvent(OperandErrorStatusChanged);
            m_Operand.Dispose();
            base.Dispose();
        }
        private void OperandErrorStatusChanged()
        {
            // Clears, then copies the operand's errors with the event, so each operand change
            // gives one notification.
            ErrorInfos.ClearErrors();
            ErrorInfos.SetErrors(m_Operand.ErrorInfos);
        }
        private void OperandSourceChanged()
        {
            this.FireSourceChanged();
        }
        public override bool CanDeployToMainframe()
        {
            // Deployable exactly when the operand is.
            return m_Operand.CanDeployToMainframe();
        }
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            // The operand is added first as a non-top item; only cwFault stops the build before
            // the negate node.
            CtrlRTFormulaDBResult result = m_Operand.AddNodesToMainframe(false);
            if (result == CtrlRTFormulaDBResult.cwFault)
                return result;
            int nFormulaId = FormulaID;
            int nNodeId = NodeId;
            int nArgument1NodeId = m_Operand.NodeId;
            return MainFrame.RTFDBAddFunctionNode(nFormulaId, nNodeId, CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_NEGATE, new List<int>() { nArgument1NodeId });

        }
        public override ErrorInfos CheckFunctionParameterDeployment()
        {
            return m_Operand.CheckFunctionParameterDeployment();
        }
        public override bool ContainsNode(int nodeId)
        {
            // Matches the operand's own NodeId or any node within it, not this item's NodeId.
            if( m_Operand.NodeId == nodeId || m_Operand.ContainsNode(nodeId))
                return true;
            return false;
        }
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            // Unlike the binary operations, this item is checked before its operand.
            RTParseStackItem parseStackItem = base.ParseItemFromNode(nodeId);
            if (parseStackItem == null)
                parseStackItem = m_Operand.ParseItemFromNode(nodeId);
            return parseStackItem;
        }
        internal override RTParseStackItem GetArgument(int nIndex)
        {
            // Only index 0 exists; every other index gives null.
            if (nIndex == 0) return m_Operand;
            else return null;
        }
    }
}
