namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// A number, written in the current culture.
	/// </summary>
	public class TokenNumericalValue : Token
	{
		public TokenNumericalValue(string tokenText, int position, double value)
			: base(tokenText, position)
		{
			Value = value;
		}

		public double Value { get; private set; }
	}
}
