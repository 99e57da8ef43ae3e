/*
 * A parse-stack entry used during formula parsing that keeps its own ErrorInfos and a settable
 * State but cannot become a mainframe node: it refuses deployment, rejects node creation with
 * INVALID_ARG, has no function operands, and resolves a node id only to itself.
 */
using System.Collections.Generic;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    using Core.FormulaParser;
    using Functions;
    using ILO.Engine;
    using FormulaDatabase.Support;
    using Interfaces.RTFormulas;

    public class RTParseStackItem : RTFDBChannelBase, IParseStackItem
    {
        private ErrorInfos m_ErrorInfos;

        public RTParseStackItem(
            IRTFormulaDBWrapper mf,
            IRTFSourcesManaged sources,
            RTFormulaChannel channel,
            IRTFunctionInfo functionInfo
        )
            : base(mf, sources, channel, functionInfo)
        {
            m_ErrorInfos = new ErrorInfos();
        }

        public ErrorInfos ErrorInfos => m_ErrorInfos;

        public int State { get; set; }

        public override bool CanDeployToMainframe()
        {
            return false;
        }

        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            return CtrlRTFormulaDBResult.INVALID_ARG;
        }

        protected override List<RTParseStackItem> GetFunctionOperands()
        {
            return null;
        }

        /// <summary>
        /// Matches only its own NodeId; any other id yields null, since the item has no operands to
        /// search.
        /// </summary>
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            if (NodeId == nodeId)
            {
                return this;
            }
            return null;
        }
    }
}
