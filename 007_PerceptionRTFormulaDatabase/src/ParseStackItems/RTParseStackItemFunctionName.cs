/*
 * Wraps a function token so the function item can read the typed name through FunctionName; the
 * token must be a TokenFunction, since any other type is stored as null.
 */
using Perception.FormulaDatabase.Tokenizer;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemFunctionName : RTParseStackItem
    {
        private TokenFunction m_Token;
        public RTParseStackItemFunctionName(IRTFormulaDBWrapper mf, RTFormulaChannel channel, Token token)
            : base(mf, null, channel, null)
        {
            m_Token = token as TokenFunction;
        }
        public string FunctionName
        {
            get { return m_Token.TokenText; }
        }
    }
}
