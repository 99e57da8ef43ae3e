namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// A name followed by '(': the name of a function.
	/// </summary>
	public class TokenFunction : Token
	{
		public TokenFunction(string tokenText, int position)
			: base(tokenText, position)
		{
		}
	}
}
