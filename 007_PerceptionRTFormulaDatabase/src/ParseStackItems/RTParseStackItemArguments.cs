/*
 * Collects a function call's arguments in order, keeping a null slot for each omitted argument so
 * positions match what was written, and re-raises each real argument's source change as its own.
 * Leading omissions are counted in m_nEmptyArgumentsToAdd and turned into nulls only when the
 * first real argument arrives.
 */
using System.Collections.Generic;
using Perception.Core.FormulaParser;
using Perception.FormulaDatabase.Tokenizer;
using Perception.FormulaDatabase.Support;
using Perception.ILO.Engine;

namespace Perception.RTFormulaDatabase.ParseStackItems
{
    class RTParseStackItemArguments : RTParseStackItem, IParseStackItemArguments
    {
        private List<RTParseStackItem> m_Arguments;
        private int m_nEmptyArgumentsToAdd;
        public RTParseStackItemArguments(IRTFormulaDBWrapper mf, RTFormulaChannel channel, IParseStackItem Arguments)
            :base(mf, null, channel, null)
        {
            m_Arguments = new List<RTParseStackItem>();
            Add(Arguments as RTParseStackItem);
        }
        public List<RTParseStackItem> Arguments
        {
            get { return m_Arguments; }
        }
        public override void Dispose()
        {
            // Nulls mark omitted arguments and are skipped; each real item is unhooked and
            // disposed.
            foreach (RTParseStackItem item in m_Arguments)
            {
                if(item != null)
                {
                    item.SourceChanged -= new SourceChangedDelegate(FireSourceChanged);
                    item.Dispose();
                }
            }
        }
        public void Add(RTParseStackItem Arguments)
        {
            // Example: empty, empty, x gives [null, null, x]; x, empty, y gives [x, null, y];
            // empties alone leave the list empty.
            if (Arguments is RTParseStackItemEmptyArgument == false)
            {
                for (int n = 0; n < m_nEmptyArgumentsToAdd; n++)
                    m_Arguments.Add(null);
                m_nEmptyArgumentsToAdd = 0;
                m_Arguments.Add(Arguments);
                Arguments.SourceChanged += new SourceChangedDelegate(FireSourceChanged);
            }
            else
            {
                if (m_Arguments.Count == 0) m_nEmptyArgumentsToAdd++;
                else m_Arguments.Add(null);
            }
        }
        internal override RTParseStackItem ParseItemFromNode(int nodeId)
        {
            // Returns the first match in argument order, skipping null slots.
            foreach (RTParseStackItem item in m_Arguments)
            {
                if (item != null)
                {
                    RTParseStackItem parseStackItem2 = item.ParseItemFromNode(nodeId);
                    if (parseStackItem2 != null)
                        return parseStackItem2;
                }
            }
            return null;
        }

        void IParseStackItemArguments.Add(IParseStackItem item)
        {
            Add(item as RTParseStackItem);
        }
    }
}
