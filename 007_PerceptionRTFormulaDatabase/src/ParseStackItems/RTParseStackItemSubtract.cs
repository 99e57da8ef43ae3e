/*
 * Subtraction item built on RTParseStackItemBasicOperation; operand order matters here, as a - b
 * deploys the node IDs of a then b with the subtract code.
 */
using Perception.ILO.Engine;
using Perception.Core.FormulaParser;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemSubtract:RTParseStackItemBasicOperation
    {
        public RTParseStackItemSubtract(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem LeftOperand, IParseStackItem RightOperand)
            : base(mf, sources, channel, LeftOperand, RightOperand)
        {
        }
        protected override CtrlRTFormulaDBOperation BinaryOper
        {
            get { return CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_SUBTRACT; }
        }
    }
}
