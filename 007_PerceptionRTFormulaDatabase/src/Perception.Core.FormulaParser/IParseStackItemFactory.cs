/*
 * Lets the user of FormulaParseStack decide what each parsed piece becomes; the parser builds
 * bottom-up, so every item passed in was created before the call.
 */
using Perception.FormulaDatabase.Tokenizer;

namespace Perception.Core.FormulaParser
{
	/// <summary>
	/// Creates the items the parser puts on its stack; the formula's user decides what the items are.
	/// </summary>
	public interface IParseStackItemFactory
	{
		IParseStackItem CreateStart();
		IParseStackItem CreateTokern(Token token);
		IParseStackItem CreateNumerical(Token token);
		IParseStackItem CreateString(Token token);
		IParseStackItem CreateVariable(Token token);
		IParseStackItem CreateFunctionName(Token token);
		IParseStackItem CreateEmptyArgument();
		/// <summary>
		/// Receives a call's first argument; the result is cast to IParseStackItemArguments to add
		/// the rest, and CreateFunction gets a null varlist for "f()".
		/// </summary>
		IParseStackItem CreateVarlist(IParseStackItem left);
		IParseStackItem CreateFunction(IParseStackItem left, IParseStackItem varlist);
		IParseStackItem CreateUnaryMinus(IParseStackItem left);
		IParseStackItem CreateAdd(IParseStackItem left, IParseStackItem right);
		IParseStackItem CreateSubtract(IParseStackItem left, IParseStackItem right);
		IParseStackItem CreateMultiply(IParseStackItem left, IParseStackItem right);
		IParseStackItem CreateDivide(IParseStackItem left, IParseStackItem right);
	}
}
