namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// Text between double quotes; TokenText is the text without the quotes.
	/// </summary>
	public class TokenString : Token
	{
		public TokenString(string tokenText, int position)
			: base(tokenText, position)
		{
		}
	}
}
