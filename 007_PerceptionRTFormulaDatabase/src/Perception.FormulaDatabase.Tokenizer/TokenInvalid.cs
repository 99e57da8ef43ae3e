namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// Text the tokenizer can't read: an unknown character, a number that doesn't parse or an unclosed string.
	/// </summary>
	public class TokenInvalid : Token
	{
		public TokenInvalid(string tokenText, int position)
			: base(tokenText, position)
		{
		}
	}
}
