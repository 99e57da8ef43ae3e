/*
 * Multiplication item: RTParseStackItemBasicOperation handles operands, errors and deployment, and
 * BinaryOper supplies the multiply code for the function node combining the left and right node
 * IDs.
 */
using Perception.Core.FormulaParser;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemMultiply : RTParseStackItemBasicOperation
    {
        public RTParseStackItemMultiply(IRTFormulaDBWrapper mf, IRTFSourcesManaged sources, RTFormulaChannel channel, IParseStackItem LeftOperand, IParseStackItem RightOperand)
            : base(mf, sources, channel, LeftOperand, RightOperand)
        {
        }
        protected override CtrlRTFormulaDBOperation BinaryOper
        {
            get { return CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_MULTIPLY; }
        }
    }
}
