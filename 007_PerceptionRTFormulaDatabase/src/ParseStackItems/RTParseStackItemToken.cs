/*
 * Holds a token that has no deployable meaning on its own: it always refuses deployment, and
 * AddNodesToMainframe returns the fail result without touching the mainframe.
 */
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Tokenizer;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemToken : RTParseStackItem
    {
        private Token m_Token;
        public RTParseStackItemToken(IRTFormulaDBWrapper mf, RTFormulaChannel channel, Token token)
            : base(mf, null, channel, null)
        {
            m_Token = token;
        }
        public override bool CanDeployToMainframe()
        {
            return false;
        }
        public override CtrlRTFormulaDBResult AddNodesToMainframe(bool topOfStack)
        {
            return CtrlRTFormulaDBResult.CTRL_RTFDB_RESULT_FAIL;
        }
    }
}
