/*
 * Connects the shared formula parser to real-time parse items for one channel. It builds a
 * FormulaParseStack with itself as the item factory, so while DoParse runs the parser calls back
 * into the explicit factory methods. Each of those creates an item bound to MainFrame, the channel
 * and, for most kinds, the sources. SetFormula must be called before DoParse.
 */
using Perception.Core.FormulaParser;

namespace Perception.RTFormulaDatabase.Parser
{
    public class RTParseStack : IParseStackItemFactory
    {
        /// <summary>
        /// Created in the constructor with this object as its factory; holds the parse state
        /// between SetFormula and DoParse.
        /// </summary>
        private FormulaParseStack m_stack;

        public Perception.ILO.Engine.IRTFormulaDBWrapper MainFrame { get; private set; }

        public Perception.RTFormulaDatabase.RTFormulaChannel Channel { get; private set; }

        internal Perception.Interfaces.RTFormulas.IRTFSourcesManaged Sources { get; private set; }

        /// <summary>
        /// Null when the parser's top item is not an RTParseStackItem, since the cast uses as.
        /// </summary>
        internal Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItem TopOfStack
        {
            get { return m_stack.TopOfStack as Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItem; }
        }
        /// <summary>
        /// Both read through Channel, so they need the channel passed to the constructor to be
        /// non-null.
        /// </summary>
        public int LineNumber { get { return Channel.LineNumber; } }
        public string Name { get { return Channel.Name; } }
        internal string Formula { get; private set; }

        public RTParseStack(Perception.ILO.Engine.IRTFormulaDBWrapper mf,
            Perception.Interfaces.RTFormulas.IRTFSourcesManaged sources,
            RTFormulaChannel channel)
        {
            m_stack = new FormulaParseStack(this);
            MainFrame = mf;
            Sources = sources;
            Channel = channel;
            Formula = null;
        }

        /// <summary>
        /// Formula is stored only after the parser takes the text, so if SetFormula throws the
        /// previous formula stays.
        /// </summary>
        public void SetFormula(string strFormula)
        {
            m_stack.SetFormula(strFormula);
            Formula = strFormula;
        }
        public Perception.FormulaDatabase.Support.ErrorInfos DoParse()
        {
            return m_stack.DoParse();
        }

        /// <summary>
        /// Like the other binary operators, wraps two operands the parser has already built into
        /// one item.
        /// </summary>
        IParseStackItem IParseStackItemFactory.CreateAdd(IParseStackItem left, IParseStackItem right)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemAdd(
                MainFrame, Sources, Channel,
                left, right);
        }

        IParseStackItem IParseStackItemFactory.CreateSubtract(IParseStackItem left, IParseStackItem right)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemSubtract(
                MainFrame, Sources, Channel,
                left, right);
        }

        IParseStackItem IParseStackItemFactory.CreateMultiply(IParseStackItem left, IParseStackItem right)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemMultiply(
                MainFrame, Sources, Channel,
                left, right);
        }

        IParseStackItem IParseStackItemFactory.CreateDivide(IParseStackItem left, IParseStackItem right)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemDivide(
                MainFrame, Sources, Channel,
                left, right);
        }

        IParseStackItem IParseStackItemFactory.CreateUnaryMinus(IParseStackItem left)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemUnaryMinus(
                MainFrame, Sources, Channel,
                left);
        }

        IParseStackItem IParseStackItemFactory.CreateFunction(IParseStackItem left, IParseStackItem varlist)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemFunction(
                MainFrame, Sources, Channel, left, varlist);
        }

        /// <summary>
        /// Argument lists, function names and plain tokens are built without Sources.
        /// </summary>
        IParseStackItem IParseStackItemFactory.CreateVarlist(IParseStackItem left)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemArguments(
                MainFrame, Channel, left);
        }

        /// <summary>
        /// The start item gets neither sources nor an operand.
        /// </summary>
        IParseStackItem IParseStackItemFactory.CreateStart()
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItem(
                MainFrame, null,
                Channel, null);
        }

        IParseStackItem IParseStackItemFactory.CreateNumerical(FormulaDatabase.Tokenizer.Token token)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemNumerical(
                MainFrame, Sources, Channel,
                token);
        }

        IParseStackItem IParseStackItemFactory.CreateFunctionName(FormulaDatabase.Tokenizer.Token token)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemFunctionName(MainFrame, Channel, token);
        }

        /// <summary>
        /// String tokens get no item here; the parser receives null.
        /// </summary>
        IParseStackItem IParseStackItemFactory.CreateString(FormulaDatabase.Tokenizer.Token token)
        {
            return null;
        }

        IParseStackItem IParseStackItemFactory.CreateVariable(FormulaDatabase.Tokenizer.Token token)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemVariable(
                MainFrame, Sources, Channel,
                token);
        }

        IParseStackItem IParseStackItemFactory.CreateTokern(FormulaDatabase.Tokenizer.Token token)
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemToken(MainFrame, Channel, token);
        }

        /// <summary>
        /// The only item built without MainFrame or Channel.
        /// </summary>
        IParseStackItem IParseStackItemFactory.CreateEmptyArgument()
        {
            return new Perception.RTFormulaDatabase.ParseStackItems.RTParseStackItemEmptyArgument();
        }
    }
}
