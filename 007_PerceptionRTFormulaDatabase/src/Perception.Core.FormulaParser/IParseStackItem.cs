using Perception.FormulaDatabase.Support;

namespace Perception.Core.FormulaParser
{
	/// <summary>
	/// An item on the parse stack: the start marker, a token, or a part of the formula already built.
	/// </summary>
	public interface IParseStackItem
	{
		/// <summary>What the item stands for on the stack (see FormulaParseStack.ItemState).</summary>
		int State { get; set; }

		/// <summary>The errors found in the item and its operands.</summary>
		ErrorInfos ErrorInfos { get; }
	}
}
