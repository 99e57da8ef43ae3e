namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// A name that refers to a source: an input channel, another formula or a constant.
	/// </summary>
	public class TokenVariableName : Token
	{
		public TokenVariableName(string tokenText, int position)
			: base(tokenText, position)
		{
		}

		public string VarName
		{
			get { return TokenText; }
		}
	}
}
