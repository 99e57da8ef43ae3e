/*
 * Deploys a numeric literal as a scalar node and describes it to callers as a constant source
 * carrying the token's value.
 */
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Tokenizer;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemNumerical : RTParseStackItem
    {
        private TokenNumericalValue m_Token;
        public RTParseStackItemNumerical(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, Token NumToken)
            : base(mf, sources, channel, null)
        {
            m_Token = NumToken as TokenNumericalValue;
        }
        public double Value
        {
            get { return m_Token.Value; }
        }
        /// <summary>
        /// Reports a constant with -1 for recorder, channel and bit, since a literal has none of
        /// them; this always succeeds.
        /// </summary>
        public override CtrlRTFormulaDBResult GetInputSourceInfo(out CtrlRTFormulaDBSourceType sourceTypeIn, out int recorderIdIn, out int channelIdIn, out int bitIdIn, out double constVal)
        {
            sourceTypeIn = CtrlRTFormulaDBSourceType.CTRL_RTFDB_SOURCE_CONSTANT;
            recorderIdIn = -1;
            channelIdIn = -1;
            bitIdIn = -1;
            constVal = Value;
            return CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_OK;
        }
        /// <summary>
        /// A literal needs no source, so it is always deployable.
        /// </summary>
        public override bool CanDeployToMainframe()
        {
            return true;
        }
        /// <summary>
        /// Adds one scalar node under this item's formula and node IDs; topOfStack makes no
        /// difference here.
        /// </summary>
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            int nFormulaId = FormulaID;
            int nNodeId = NodeId;
            double dValue = this.Value;
            return MainFrame.RTFDBAddScalarNode(nFormulaId, nNodeId, dValue);
        }
    }
}
