namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// A piece of a formula's text. Operators, parentheses and the argument separator ';' are plain tokens.
	/// </summary>
	public class Token
	{
		public Token(string tokenText, int position)
		{
			TokenText = tokenText;
			Position = position;
		}

		public string TokenText { get; private set; }

		/// <summary>Offset of the token in the formula's text.</summary>
		public int Position { get; private set; }

		public override string ToString()
		{
			return TokenText;
		}
	}
}
