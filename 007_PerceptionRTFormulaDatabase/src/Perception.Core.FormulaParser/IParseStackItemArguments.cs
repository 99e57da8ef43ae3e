namespace Perception.Core.FormulaParser
{
	/// <summary>
	/// The argument list of a function call: the parser adds each further argument.
	/// </summary>
	public interface IParseStackItemArguments : IParseStackItem
	{
		void Add(IParseStackItem item);
	}
}
